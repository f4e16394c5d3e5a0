/*
 * Maps each push notification toggle onto bits of the integer PushNotificationType mask in
 * UserSettings.Current. Getters test the member's bits against the mask. Setters return early when
 * nothing changes; otherwise SetFlagsFromBool sets or clears the bits and saves before the
 * property raises its notification, so listeners re-reading see the new state. Send pushes the
 * token through PushTokenService and keeps IsBusy true only while that call is pending.
 */
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using System.Threading.Tasks;

namespace LannoTix.Core.ViewModels.Parameters;

public class NotificationsParametersViewModel : PageViewModelBase
{
    /// <summary>
    /// Every toggle reads and writes the single PushNotificationType integer on this shared
    /// instance.
    /// </summary>
    private readonly UserSettings _userSettings;
    public NotificationsParametersViewModel() : base()
    {
        _userSettings = UserSettings.Current;
    }

    /// <summary>
    /// The finally block resets IsBusy even when SendPushToken throws. The exception itself still
    /// reaches the caller.
    /// </summary>
    public async Task Send()
    {
        try
        {
            IsBusy = true;
            await PushTokenService.SendPushToken();
        }
        finally
        {
            IsBusy = false;
        }
    }

    public bool NewOnlineAppointment
    {
        // Reads true when any bit of the member's value is set in the mask. Every toggle below
        // uses the same pattern with its own enum member.
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.NewOnlineAppointment) != 0; }
        set
        {
            if (NewOnlineAppointment == value)
                return;

            // The mask is updated and saved before notifying, so a listener that re-reads the
            // property gets the new value.
            SetFlagsFromBool(value, PushNotificationType.NewOnlineAppointment);
            RaisePropertyChanged(nameof(NewOnlineAppointment));
        }
    }

    public bool AppointmentCancelled
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.AppointmentCancelled) != 0; }
        set
        {
            if (AppointmentCancelled == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.AppointmentCancelled);
            RaisePropertyChanged(nameof(AppointmentCancelled));
        }
    }

    public bool AppointmentRefused
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.AppointmentRefused) != 0; }
        set
        {
            if (AppointmentRefused == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.AppointmentRefused);
            RaisePropertyChanged(nameof(AppointmentRefused));
        }
    }

    public bool AppointmentAccepted
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.AppointmentAccepted) != 0; }
        set
        {
            if (AppointmentAccepted == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.AppointmentAccepted);
            RaisePropertyChanged(nameof(AppointmentAccepted));
        }
    }

    public bool AppointmentToBeConfirmedFromAgenda
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.AppointmentToBeConfirmedFromAgenda) != 0; }
        set
        {
            if (AppointmentToBeConfirmedFromAgenda == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.AppointmentToBeConfirmedFromAgenda);
            RaisePropertyChanged(nameof(AppointmentToBeConfirmedFromAgenda));
        }
    }

    public bool AppointmentCancelledFromAgenda
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.AppointmentCancelledFromAgenda) != 0; }
        set
        {
            if (AppointmentCancelledFromAgenda == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.AppointmentCancelledFromAgenda);
            RaisePropertyChanged(nameof(AppointmentCancelledFromAgenda));
        }
    }

    public bool NewSmsMessage
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.NewSmsMessage) != 0; }
        set
        {
            if (NewSmsMessage == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.NewSmsMessage);
            RaisePropertyChanged(nameof(NewSmsMessage));
        }
    }

    public bool NewOnlinePatient
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.NewOnlinePatient) != 0; }
        set
        {
            if (NewOnlinePatient == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.NewOnlinePatient);
            RaisePropertyChanged(nameof(NewOnlinePatient));
        }
    }

    public bool NewPatientOnQueue
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.NewPatientOnQueue) != 0; }
        set
        {
            if (NewPatientOnQueue == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.NewPatientOnQueue);
            RaisePropertyChanged(nameof(NewPatientOnQueue));
        }
    }

    public bool NewDocument
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.NewDocument) != 0; }
        set
        {
            if (NewDocument == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.NewDocument);
            RaisePropertyChanged(nameof(NewDocument));
        }
    }

    public bool SmsAppNotSent
    {
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.SmsAppNotSent) != 0; }
        set
        {
            if (SmsAppNotSent == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.SmsAppNotSent);
            RaisePropertyChanged(nameof(SmsAppNotSent));
        }
    }

    public bool WaitingRoom
    {
        // This toggle is backed by the PatientInWaitingRoom member even though the property is
        // named WaitingRoom.
        get { return (_userSettings.PushNotificationType & (int)PushNotificationType.PatientInWaitingRoom) != 0; }
        set
        {
            if (WaitingRoom == value)
                return;

            SetFlagsFromBool(value, PushNotificationType.PatientInWaitingRoom);
            RaisePropertyChanged(nameof(WaitingRoom));
        }
    }

    /// <summary>
    /// OR sets the member's bits, and AND with the complement clears them, leaving all other bits
    /// untouched. With mask 0b0101 and member 0b0100, false gives 0b0001. With member 0b0010, true
    /// gives 0b0111.
    /// </summary>
    private void SetFlagsFromBool(bool value, PushNotificationType pushNotificationType)
    {
        if (value)
            _userSettings.PushNotificationType |= (int)pushNotificationType;
        else
            _userSettings.PushNotificationType &= ~(int)pushNotificationType;
        // Each toggle change is persisted immediately, one Save per flip.
        _userSettings.Save();
    }
}
