/*
 * Sets up a notifications page with a non-selectable list that asks the bound patient view model
 * for more notifications whenever the list requests more items.
 */
using LannoTix.Core.ViewModels.Patients;

namespace LannoTix.Core.Views.Xaml.PatientViews;

public partial class PatientNotifications
{
    private PatientViewModel? _patientViewModel;

    public PatientNotifications()
    {
        InitializeComponent();

        List.DisableSelection();
        List.LoadMoreItems += ListOnLoadMoreItems;

        IconImageSource = new AwesomeFontImage(Mobile.Core.Views.AwesomeV6.AwesomeCharV6.Bell);
    }

    private async void ListOnLoadMoreItems()
    {
        // The binding context is cast once and then cached, so later changes to BindingContext are
        // not picked up.
        this._patientViewModel ??= (PatientViewModel)BindingContext;
        await 
            this._patientViewModel.LoadMoreNotifications();
    }
}
