using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using LannoTix.Core.Services;
using LannoTix.Core.Services.Billing;
using Newtonsoft.Json.Linq;
using System.Text.Json;

namespace LannoTix.Core.Views.Xaml.Billing;

public partial class ReadVitaleView : ContentView, LannoTix.Core.Interfaces.Billing.IContentPage
{

}
