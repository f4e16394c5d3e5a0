/*
 * Code-behind for a patient create or edit page. It takes its view model from the XAML binding
 * context, adds a "Valider" toolbar button, and reloads patient data each time the page appears.
 * When validation succeeds it opens the patient's tabbed view and takes the edit page out of the
 * navigation stack.
 */
using LannoTix.Core.ViewModels.Patients;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Models.Api.Push;
using Microsoft.Maui.Controls.Shapes;

namespace LannoTix.Core.Views.Xaml.PatientViews;

public partial class PatientEditView
{
    private readonly PatientEditViewModel _patientEditViewModel;
    private readonly int _patientId;

    public PatientEditView()
    {
        InitializeComponent();
        _patientEditViewModel = (PatientEditViewModel)BindingContext;
        AddToolbar();
    }

    /// <summary>
    /// An id of 0 means a new patient. The chained constructor runs first, so the view model and
    /// toolbar already exist.
    /// </summary>
    public PatientEditView(int patientId) : this()
    {
        _patientId = patientId;

        MobileUnity.Resolve<ITracker>().Send("App", patientId == 0 ? "New patient" : "Edit patient");
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // This runs on every appearance, so coming back to the page reloads the data for
        // _patientId.
        await _patientEditViewModel.Initialize(_patientId);
    }

    private void AddToolbar()
    {
        var toolbarItem = new AwesomeToolbarItemV6(AwesomeFont.V6.UserPen)
        {
            Text = "Valider"
        };

        toolbarItem.Clicked += ValidateItemOnClicked;
        ToolbarItems.Add(toolbarItem);
    }

    private async void ValidateItemOnClicked(object sender, EventArgs eventArgs)
    {
        MobileUnity.Resolve<ITracker>().Send("App", _patientId == 0 ? "Send new patient" : "Send edit patient");
        // If validation fails, the page stays open and nothing is navigated.
        if (!await _patientEditViewModel.Validate())
            return;

        // When editing, the page pops itself before the push. For a new patient, the stack lookup
        // below removes it.
        if (_patientId != 0)
            await Navigation.PopAsync();

        var patientSummary = _patientEditViewModel.PatientSummaryFromApi;
        await Navigation.PushAsync(new PatientTabbedView(patientSummary.Id, patientSummary.LastName, patientSummary.FirstName,
                                                         NotificationRedirection.Patient));
        var patientEditView = Navigation.NavigationStack.LastOrDefault(x => x is PatientEditView);
        if (patientEditView != null) Navigation.RemovePage(patientEditView);
    }

    private async void CrateAccountSwitch_OnToggled(object sender, ToggledEventArgs e)
    {
        // This scrolls the form 200 units down only when the switch turns on; turning it off does
        // nothing.
        if (e.Value) await FormScroll.ScrollToAsync(0, FormScroll.ScrollY + 200, true);
    }

    private async void FilterSlotsSwitch_OnToggled(object sender, ToggledEventArgs e)
    {
        if (e.Value) await FormScroll.ScrollToAsync(0, FormScroll.ScrollY + 40, true);
    }
}
