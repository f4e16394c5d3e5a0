/*
 * Swaps the bound view model's selected beneficiaries for a given list, on the view's dispatcher.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Platforms.Android;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Billing;
using System.Collections.Generic;

namespace LannoTix.Core.Views.Xaml.Billing;

public partial class ReadVitaleView : ContentView, IContentPage
{
    void RefreshSelections(List<BeneficiaireViewModel> newSelection)
    {
        // Any other binding context leaves the selection untouched.
        if (BindingContext is ReadVitaleViewModel vm)
        {
            Dispatcher.Dispatch(() =>
            {
                // ToList snapshots the selected items so that clearing IsSelected doesn't change
                // the query while it is enumerated.
                List<BeneficiaireViewModel> currentSelection = vm.Beneficiaires.Where(x => x.IsSelected).ToList();
                foreach (BeneficiaireViewModel assure in currentSelection)
                {
                    assure.IsSelected = false;
                }
                // Clearing runs first, so items in both lists end up selected.
                foreach (BeneficiaireViewModel assure in newSelection)
                {
                    assure.IsSelected = true;
                }
            });
        }
    }
}
