/*
 * Holds a helper in the nested beneficiary selector of the read-vitale view that marks a
 * beneficiary as chosen.
 */
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Billing;
using System.Xml.Serialization;
using System.Net.WebSockets;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Billing;

public partial class ReadVitaleView : ContentView, IContentPage
{    
    private sealed partial class BeneficiaireSelector
    {
        /// <summary>
        /// Pairs the given beneficiary with true; the argument is returned unchanged, even when
        /// null.
        /// </summary>
        private static (BeneficiaireViewModel, bool) Selected(BeneficiaireViewModel beneficiaire)
        {
            return (beneficiaire, true);
        }
    }
}
