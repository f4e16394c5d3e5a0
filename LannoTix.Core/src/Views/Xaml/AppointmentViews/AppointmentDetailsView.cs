/*
 * A details page that shows a bar of action buttons matching the current appointment's status.
 * SetViewModel subscribes to the view model, and the buttons are rebuilt whenever its Appointment
 * property is reported as changed. Each status method adds its buttons when the status matches and
 * removes them otherwise. AddAction skips labels that are already shown, so repeated rebuilds do
 * not duplicate buttons. Handlers either ask for confirmation and then call the view model, or
 * push an edit, move, patient, documents or notes page keyed by appointment or patient id.
 */
using System.ComponentModel;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.Documents;
using LannoTix.Core.Views.Xaml.Notes;
using LannoTix.Core.Views.Xaml.PatientViews;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentDetailsView : global::LannoTix.Core.Views.PagesBase.ContentPageBase
{
    /// <summary>
    /// The view model whose PropertyChanged this page listens to. It is null until SetViewModel is
    /// called, and it may differ from BindingContext, which the documents and notes handlers read
    /// instead.
    /// </summary>
    private global::LannoTix.Core.ViewModels.Appointments.AppointmentViewModel _appointmentViewModel;
    public AppointmentDetailsView()
    {
        Title = "Détails";
        InitializeComponent();
        IconImageSource = new AwesomeFontImage(AwesomeCharV6.NoteSticky);
    }

    /// <summary>
    /// The old model is detached first so it can no longer rebuild this page's buttons. Passing
    /// null detaches it and leaves the current buttons in place, because SetAppointmentActions
    /// returns early when there is no appointment.
    /// </summary>
    public void SetViewModel(AppointmentViewModel appointmentViewModel)
    {
        if (_appointmentViewModel != null)
        {
            _appointmentViewModel.PropertyChanged -= AppointmentViewModelOnPropertyChanged;
        }

        _appointmentViewModel = appointmentViewModel;
        SetAppointmentActions();

        if (_appointmentViewModel != null)
        {
            _appointmentViewModel.PropertyChanged += AppointmentViewModelOnPropertyChanged;
        }
    }
    
    private void AppointmentViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only a change reported for Appointment itself triggers a rebuild. Changes raised for
        // other properties leave the buttons as they are.
        if (e.PropertyName == nameof(AppointmentViewModel.Appointment))
        {
            SetAppointmentActions();
        }
    }

    private void SetAppointmentActions()
    {
        if (_appointmentViewModel?.Appointment == null)
        {
            return;
        }

        // The order matters: SetCancelledActions runs last, so its removal of "Déplacer" for
        // ToBeCancelled and Cancelled overrides the earlier adds.
        SetAvailabletActions();
        SetToBeConfirmedActions();
        SetConfirmedActions();
        SetToBeCancelledActions();
        SetCancelledActions();
    }

    private void SetAvailabletActions()
    {
        if (_appointmentViewModel.Appointment.Status == AppointmentStatus.Available)
        {
            AddAction(AwesomeCharV6.TrashCan, "Supprimer", DeleteSlot);
            AddAction(AwesomeCharV6.NoteMedical, "RDV privé", NavigateToAddPrivate);
            AddAction(AwesomeCharV6.User, "Mettre un patient", NavigateToAddPatient);
            AddAction(AwesomeCharV6.ArrowsUpDownLeftRight, "Déplacer", NavigateToMoveAppointment);
        }
        else
        {
            // "Déplacer" is not removed here. Confirmed and ToBeConfirmed also show it, so only
            // SetCancelledActions takes it away.
            RemoveAction("Mettre un patient", NavigateToAddPatient);
            RemoveAction("RDV privé", NavigateToAddPrivate);
            RemoveAction("Supprimer", DeleteSlot);
        }
    }

    private void SetConfirmedActions()
    {
        if (_appointmentViewModel.Appointment.Status == AppointmentStatus.Confirmed)
        {
            // The offset values 3 here and -1 below are assigned to the button's Offset and are
            // set only when non-zero.
            AddAction(AwesomeCharV6.XmarkCircle, "Annuler", NavigateToCancel, 3);
            AddAction(AwesomeCharV6.ArrowsUpDownLeftRight, "Déplacer", NavigateToMoveAppointment);
        }
        else
        {
            RemoveAction("Annuler", NavigateToCancel);
        }
    }

    private void SetToBeCancelledActions()
    {
        if (_appointmentViewModel.Appointment.Status == AppointmentStatus.ToBeCancelled)
        {
            // This uses the same NavigateToCancel handler as "Annuler", under a different label.
            AddAction(AwesomeCharV6.XmarkCircle, "Confirmer l'annulation", NavigateToCancel, 3);
        }
        else
        {
            RemoveAction("Confirmer l'annulation", NavigateToCancel);
        }
    }

    private void SetCancelledActions()
    {
        // ToBeCancelled shows both "Confirmer l'annulation" and "Remettre".
        if (_appointmentViewModel.Appointment.Status == AppointmentStatus.ToBeCancelled ||
            _appointmentViewModel.Appointment.Status == AppointmentStatus.Cancelled)
        {
            AddAction(AwesomeCharV6.ArrowRotateLeft, "Remettre", ResetAppointment, -1);
            RemoveAction("Déplacer", NavigateToMoveAppointment);
        }
        else
        {
            RemoveAction("Remettre", ResetAppointment);
        }
    }

    private void SetToBeConfirmedActions()
    {
        if (_appointmentViewModel.Appointment.Status == AppointmentStatus.ToBeConfirmed)
        {
            AddAction(AwesomeCharV6.Check, "Confirmer", ConfirmSlot);
            AddAction(AwesomeCharV6.XmarkCircle, "Refuser", NavigateToRefuse, 3);
            AddAction(AwesomeCharV6.ArrowsUpDownLeftRight, "Déplacer", NavigateToMoveAppointment);
        }
        else
        {
            RemoveAction("Confirmer", ConfirmSlot);
            RemoveAction("Refuser", NavigateToRefuse);
        }
    }

    private void AddAction(AwesomeCharV6 icon, string text, EventHandler handler, int offset = 0)
    {
        // Buttons are identified by their text alone. A label that is already present keeps its
        // original icon, handler and offset.
        if (ActionPanel.Children.OfType<SmallActionButton>().Any(awesomeAction => awesomeAction.Text == text))
        {
            return;
        }

        var action = new SmallActionButton(icon, text)
        {
            CircleColor = Theme.Primary
        };

        if (handler != null)
        {
            action.Clicked += handler;
        }

        if (offset != 0)
        {
            action.Offset = offset;
        }

        // Each new button is inserted at index 0, so buttons added later appear first. For
        // Available, the resulting order is Déplacer, Mettre un patient, RDV privé, Supprimer.
        App.InvokeOnMainThread(() =>
        {
            ActionPanel.Children.Insert(0, action);
        });
    }
    
    private void RemoveAction(string text, EventHandler handler)
    {
        // The children are copied to a snapshot so the loop is not disturbed if a removal runs
        // inline.
        var existingActions = ActionPanel.Children.ToList();
        foreach (var panelChild in existingActions)
        {
            if (panelChild is SmallActionButton action && action.Text == text)
            {
                if (handler != null)
                {
                    // The handler is detached at once, even though the removal from the panel is
                    // dispatched to the main thread.
                    action.Clicked -= handler;
                }

                App.InvokeOnMainThread(() =>
                {
                    try
                    {
                        // An ArgumentOutOfRangeException from this removal is ignored.
                        ActionPanel.Children.Remove(panelChild);
                    }
                    catch(ArgumentOutOfRangeException)
                    {}
                });
            }
        }
    }
    
    private async void User_OnTapped(object? sender, EventArgs e)
    {
        var viewModel = _appointmentViewModel;
        // The page opens only when the relation has a patient. The id passed to the patient page
        // comes from the view model's PatientId, not from the patient object.
        var patient = viewModel.Relation?.Patient;
        if (patient == null)
            return;

        await Navigation.PushAsync(new PatientTabbedView(viewModel.PatientId, patient?.LastName, patient?.FirstName,
            NotificationRedirection.Patient));
    }

    private async void ConfirmSlot(object? sender, EventArgs e)
    {
        // DisplayActionSheet returns the text of the tapped button. Choosing "Retour" or
        // dismissing the sheet does not match "Confirmer", so nothing happens.
        var choice = await DisplayActionSheet("Souhaitez-vous confirmer ce rendez-vous?", "Retour", "Confirmer");

        if (choice == "Confirmer")
        {
            await _appointmentViewModel.Confirm();
        }
    }

    private async void DeleteSlot(object? sender, EventArgs e)
    {
        var choice = await DisplayActionSheet("Êtes-vous sûr de vouloir supprimer ce créneau?", "Retour", "Supprimer");

        if (choice != "Supprimer")
        {
            return;
        }

        // The page is popped only when DeleteSlot reports success. On failure the user stays on
        // this page.
        var result = await _appointmentViewModel.DeleteSlot();
        if (result)
        {
            await Navigation.PopAsync();
        }
    }
    
    private async void ResetAppointment(object? sender, EventArgs e)
    {
        var choice = await DisplayActionSheet("Souhaitez-vous remettre ce rendez-vous?", "Retour", "Remettre");

        if (choice == "Remettre")
        {
            // Any button changes after the reset arrive through the view model's Appointment
            // change notification, not from this handler.
            await _appointmentViewModel.Reset();
        }
    }
    
    private async void NavigateToMoveAppointment(object? sender, EventArgs e)
    {
        // The navigation handlers do nothing when there is no appointment, since every target page
        // needs the appointment Id.
        if (_appointmentViewModel?.Appointment == null)
        {
            return;
        }
        
        await Navigation.PushAsync(new MoveAppointmentView(_appointmentViewModel.Appointment.Id));
    }
    
    private async void NavigateToUpdate(object? sender, EventArgs e)
    {
        if (_appointmentViewModel?.Appointment == null)
        {
            return;
        }
        
        // This opens the same edit page in Update mode.
        await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.Update));
    }
    
    private async void NavigateToAddPatient(object? sender, EventArgs e)
    {
        if (_appointmentViewModel?.Appointment == null)
        {
            return;
        }
        
        await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.AddPatient));
    }
    
    private async void NavigateToAddPrivate(object? sender, EventArgs e)
    {
        if (_appointmentViewModel?.Appointment == null)
        {
            return;
        }
        
        // A private appointment reuses the AddPatient mode, with isPrivate set to true.
        await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.AddPatient, isPrivate: true));
    }
    
    private async void NavigateToCancel(object? sender, EventArgs e)
    {
        if (_appointmentViewModel?.Appointment == null)
        {
            return;
        }
        
        await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.Cancel));
    }

    private async void NavigateToRefuse(object? sender, EventArgs e)
    {
        if (_appointmentViewModel?.Appointment == null)
        {
            return;
        }
        
        // "Refuser" opens the edit page in Unconfirm mode.
        await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.Unconfirm));
    }

    private async void ViewDocumentsButton_OnClicked(object sender, EventArgs e)
    {
        // This assumes BindingContext is an AppointmentViewModel; the cast throws otherwise.
        var appointmentViewModel = (AppointmentViewModel)BindingContext;
        await Navigation.PushAsync(new DocumentsView(appointmentViewModel.PatientId));
        // The tap animation starts only after PushAsync completes.
        await AnimationHelper.TapButtonAnimation(sender);
    }

    private async void ViewNotesButton_OnClicked(object sender, EventArgs e)
    {
        var appointmentViewModel = (AppointmentViewModel)BindingContext;
        await Navigation.PushAsync(new NotesListView(appointmentViewModel.PatientId));
        await AnimationHelper.TapButtonAnimation(sender);
    }
}
