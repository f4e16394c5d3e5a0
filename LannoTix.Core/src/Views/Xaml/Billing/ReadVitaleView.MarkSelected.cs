/*
 * Pairs a string with a true flag through one private static helper, nested inside the view's
 * selection helpers, so callers in that class get the value back with its flag set.
 */
using System.Security.Cryptography;
using LannoTix.Core.Views.Ui.Billing;
using LannoTix.Core.Managers;
using CommunityToolkit.Mvvm.Input;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Models.Data;
using LannoTix.Core.Models.Db145;
using Calnotia.Billing.Sdk.Enums;
using Calnotia.Billing.Sdk.FrontModels.Results;
using Calnotia.Billing.Sdk.FrontModels.Results.Invoice;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Storage;
using LannoTix.Core.Managers.Api;
using LannoTix.Core.Models.Api;
using Calnotia.Billing;
using Calnotia.Billing.Fse.Invoice.V2;
using Calnotia.Billing.Sdk.FrontModels.Errors.Client;
using Calnotia.Billing.Sdk.FrontModels.Errors.Server;
using static LannoTix.Core.Managers.Api.ApiManager;

namespace LannoTix.Core.Views.Xaml.Billing
{
    [XamlFilePath("Views\\Xaml\\Billing\\ReadVitaleView.xaml")]
    public partial class ReadVitaleView : ContentView, IContentPage
    {
        private sealed partial class SelectionHelpers
        {
            internal sealed partial class Projections
            {
                /// <summary>
                /// Accepts any string, including null or empty, without checking it; the returned
                /// flag is fixed and never depends on the input.
                /// </summary>
                private static (string, bool) MarkSelected(string value)
                {
                    // For example, "abc" becomes ("abc", true) and null becomes (null, true).
                    return (value, true);
                }
            }
        }
    }
}
