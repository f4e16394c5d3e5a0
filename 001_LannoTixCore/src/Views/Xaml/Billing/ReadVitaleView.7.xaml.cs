using CommunityToolkit.Maui.Core;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Views.Xaml.Generic;
using LannoTix.Core.Views.Xaml.RDV;
using Calnotia.Billing;
using Xamarin.Jetbrains.Annotations;

namespace LannoTix.Core.Views.Xaml.Billing;

public partial class ReadVitaleView : ContentView, IContentPage
{
    private sealed partial class sa
    {
        public sa()
        {
        }
    }
}
