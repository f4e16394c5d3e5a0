/*
 * Drives a page for creating or editing an appointment, handing the data work to the view model
 * that comes from its binding context. The constructor stores the id, action and private flag, and
 * OnAppearing passes them to Initialize. Choosing a patient opens a modal list whose callback
 * closes it and sets the patient. Validating leaves the page only when the view model reports
 * success.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Views.Xaml.PatientsView;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentEdit : ContentPage
{
    private readonly int _appointmentId;
    private readonly AppointmentEditViewModel _appointmentEditViewModel;
    private readonly AppointmentAction _appointmentAction;
    private readonly bool _isPrivate;

    public AppointmentEdit(int appointmentId, AppointmentAction appointmentAction, bool isPrivate = false)
    {
        _isPrivate = isPrivate;
        _appointmentAction = appointmentAction;
        _appointmentId = appointmentId;

        InitializeComponent();
        
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            ChooseButton.WidthRequest = 90;
            RemoveButton.WidthRequest = 90;
        }

        // The view model is created from the page's markup, so this cast must come after
        // InitializeComponent.
        _appointmentEditViewModel = (AppointmentEditViewModel) BindingContext;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // This runs each time the page appears, not only once.
        await _appointmentEditViewModel.Initialize(_appointmentId, _appointmentAction, _isPrivate);
    }

    private async void SelectPatientButton_OnClicked(object sender, EventArgs e)
    {
        var patientsListView = new PatientsListView(PatientCallBack);
        patientsListView.SetViewModel(new PatientsViewModel());
        await Navigation.PushModalAsync(patientsListView);
    }

    private async Task PatientCallBack(Patient patient)
    {
        // The modal list is closed before the patient is handed to the view model.
        await Navigation.PopModalAsync();
        await _appointmentEditViewModel.SetPatient(patient);
    }

    private void CancelPatientButton_OnClicked(object sender, EventArgs e)
    {
        _appointmentEditViewModel.CancelPatientSelection();
    }

    private async void ValidateButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        var validated = await _appointmentEditViewModel.Validate();

        if (validated)
        {
            await Navigation.PopAsync();
        }
    }

    private async void RecurrenceCount_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        var entry = (Entry) sender;
        // Keeps the count within 1 to 52: "60" becomes "52" and "0" becomes "1". Setting Text
        // raises this handler again with the clamped value. Text that is not a number is left as
        // typed.
        if (int.TryParse(entry.Text, out var newValue))
        {
            if (newValue > 52)
            {
                entry.Text = 52.ToString();
            }

            if (newValue < 1)
            {
                entry.Text = 1.ToString();
            }
        }

        await _appointmentEditViewModel.CheckAppointments();
    }

    private async void MotivesAssetsSelectorView_OnMotiveSelected(object sender, Motive e)
    {
        // Focus moves to the duration entry only when MotiveSelected returns true.
        if (_appointmentEditViewModel.MotiveSelected(e))
        {
            await AnimationHelper.FocusAnimation(DurationEntry.Entry);
        }
    }
}
