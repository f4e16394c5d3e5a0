/*
 * Gives the partial ReadVitaleView, a ContentView implementing IContentPage, a parameterless
 * constructor that only loads its XAML layout.
 */
using LannoTix.Core.Views.Billing;
using LannoTix.Core.Views.Platforms.CrossPlatform;
using LannoTix.Core.Interfaces.Billing;
using Calnotia.Billing;
using LannoTix.Core.Serializers.XmlSerializers;
using LannoTix.Core.Models.XmlModel.Vitale;
using System.Text; // Pour Encoding
using LannoTix.Core.Services;
using System.ServiceModel;
using LannoTix.Core.Views.Xaml.App;
using Calnotia.Billing.Hermes;
namespace LannoTix.Core.Views.Xaml.Billing;

public partial class ReadVitaleView : ContentView, IContentPage
{
    public ReadVitaleView()
    {
        // Named XAML elements are unset until this runs, so any code that uses them must follow
        // it.
        InitializeComponent();
    }
}
