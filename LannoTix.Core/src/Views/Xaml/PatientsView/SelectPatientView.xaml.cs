/*
 * A grid control that lets the user pick a patient through a modal popup or clear the current
 * choice, passing both actions to the view model taken from its binding context. A tap plays an
 * animation, then opens the popup with a callback that hands the chosen patient to that view
 * model.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Patients;

namespace LannoTix.Core.Views.Xaml.PatientsView;

public partial class SelectPatientView : Grid
{
    /// <summary>
    /// Set while a tap is being handled, so further taps return early until the modal push
    /// completes.
    /// </summary>
    private bool _tapLock;
    private SelectPatientViewModel? _vm;
    private string? _noPatientText;

    public SelectPatientView()
    {
        InitializeComponent();
    }
    public string? NoPatientText
    {
        get => _noPatientText;
        set
        {
            // Ordinal comparison skips the notification and the span update when the text is
            // unchanged.
            if (string.Equals(_noPatientText, value, StringComparison.Ordinal)) return;
            _noPatientText = value;
            OnPropertyChanged(nameof(NoPatientText));
     NoPatientSpan.Text = value;
        }
    }
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // A binding context of another type leaves the previous view model in place.
        if (BindingContext is SelectPatientViewModel vm) _vm = vm;
    }

    private async void SelectPatient_OnClicked(object? sender, EventArgs e)
    {
        if (_tapLock) return;
        _tapLock = true;

        await AnimationHelper.TapButtonAnimation(sender);

        // On passe un callback typé Func<Patient, Task> => la popup peut renvoyer un Patient
        await Navigation.PushModalAsync(
            new SelectPatientPopupView(NewDocumentCallBack)
        );

        _tapLock = false;
    }

    // Appelé par la popup via le Func<Patient, Task>
    private  Task NewDocumentCallBack(Patient patient)
    {
        // Applique la sélection côté VM
        _vm!.SetPatient(patient);
        // SetPatient runs synchronously, so a completed task is returned.
        return Task.CompletedTask;
    }

    private void ClearPatient_OnClicked(object? sender, EventArgs e)
    {
        // Like the callback, this expects _vm to have been set by a matching binding context.
        _vm!.ClearPatient();
    }
}
