/*
 * Shows one phone number with buttons to text, call, send an alert about one appointment, or send
 * a summary of upcoming appointments. The appointment data comes from a PhonePanel, through the
 * constructor and through Update, and SetAppointments refreshes the fields and button visibility
 * from it. If Alert or Summary is tapped before the appointments are loaded, the wanted action is
 * stored in _phoneAction and the panel is asked to load. The next Update then runs that action
 * once and clears it.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

public partial class PhoneView
{
    /// <summary>
    /// Pending action recorded by a button tap while appointments were not yet loaded; consumed by
    /// the next SetAppointments call.
    /// </summary>
    public enum PhoneAction
    {
        None,
        Alert,
        Summary,
    }

    private readonly string _phoneString;
    private Appointment _appointment;
    private List<Appointment> _nextAppointments;
    private bool _hasAppointments;
    private PhonePanel _phonePanel;
    
    private PhoneAction _phoneAction;

    public PhoneView(PhoneNumber phoneNumber, PhonePanel phonePanel)
    {
        InitializeComponent();

        _phoneString = phoneNumber.Phone;
        PhoneLabel.Text = _phoneString.ToWhiteSpacePhone();

        SetAppointments(phonePanel);
    }

    public void Update(PhonePanel phonePanel)
    {
        SetAppointments(phonePanel);
    }

    private void SetAppointments(PhonePanel phonePanel)
    {
        var now = MobileUnity.Resolve<IDateTimeService>().Now;

        _phonePanel = phonePanel;
        // Keeps only Confirmed, ToBeConfirmed and ToBeCancelled appointments that start after now,
        // earliest first. This is null when the panel has no appointment list, so later checks use
        // ?.Any() == true.
        _nextAppointments = phonePanel.Appointments?.Where(x =>
                (x.Status == AppointmentStatus.Confirmed
                 || x.Status == AppointmentStatus.ToBeConfirmed
                 || x.Status == AppointmentStatus.ToBeCancelled)
                && x.StartDateTime > now)
            .OrderBy(x => x.StartDateTime)
            .ToList();

        _appointment = phonePanel.Appointment;
        _hasAppointments = phonePanel.HasAppointments;

        // With no appointment given by the panel, the alert targets the earliest upcoming one. For
        // example, with upcoming starts at 14:00 and 10:00, the 10:00 appointment is chosen.
        if (_appointment is null && _nextAppointments?.Any() == true)
        {
            _appointment = _nextAppointments.First();
        }

        // The buttons also stay visible when the panel reports appointments that are not loaded
        // yet, because tapping them starts the load.
        AlertButton.IsVisible = _appointment != null || _hasAppointments;
        SummaryButton.IsVisible = _nextAppointments?.Any() == true || _hasAppointments;

        // The pending action resets to None even when the loaded data still gives nothing to send,
        // so it runs at most once per tap.
        switch (_phoneAction)
        {
            case PhoneAction.Alert:
                if (_appointment != null)
                {
                    ShowSendAlertView();
                }
                _phoneAction = PhoneAction.None;
                break;
            case PhoneAction.Summary:
                if (_nextAppointments?.Any() == true)
                {
                    ShowSendSummaryView();
                }
                _phoneAction = PhoneAction.None;
                break;
        }
    }

    private async void Text_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        var phone = _phoneString.ToPhone();
        await MobileUnity.Resolve<IDeviceApi>().Text(phone, "Bonjour, c'est votre kiné.");
    }

    private async void Alert_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        // With no target appointment, the tap either does nothing (the panel reports none) or
        // defers the alert until the panel has loaded.
        if (_appointment is null)
        {
            if (_hasAppointments == false)
                return;
            _phoneAction = PhoneAction.Alert;
            _phonePanel.TriggerLoadAppointments();
            return;
        }
        
        ShowSendAlertView();
    }
    
    private async void Phone_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        var phone = _phoneString.ToPhone();
        MobileUnity.Resolve<IDeviceApi>().Phone(phone);
    }
    
    private async void Summary_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        // Mirrors Alert_OnClicked, but it depends on the upcoming list rather than a single
        // appointment.
        if (_nextAppointments?.Any() != true)
        {
            if (_hasAppointments == false)
                return;
            _phoneAction = PhoneAction.Summary;
            _phonePanel.TriggerLoadAppointments();
            return;
        }
        
        ShowSendSummaryView();
    }

    private void ShowSendAlertView()
    {
        string smsText;
        // Appointments still awaiting confirmation or cancellation get the suggestion text. Others
        // get the reminder text for that appointment.
        if (_appointment.Status == AppointmentStatus.ToBeConfirmed || _appointment.Status == AppointmentStatus.ToBeCancelled)
        {
            smsText = UserSettings.Current.GetSuggestionSmsText();
        }
        else
        {
            smsText = UserSettings.Current.GetReminderSmsText(true, _appointment);
        }
        
        _appointment.SetOfficeNames();
        
        // Office names are set on the appointment before its template is filled in.
        var formattedText = SmsService.FormatSmsText(_appointment, smsText);
        
        var phone = _phoneString.ToPhone();
        MobileUnity.Resolve<IDeviceApi>().Text(phone, formattedText);
    }
    
    private void ShowSendSummaryView()
    {
        var smsText = UserSettings.Current.LastMessageSmsSummary;
        // When no summary text has been saved, a built-in default template is used instead.
        if (string.IsNullOrEmpty(smsText))
        {
            smsText = "%%r";
        }
        
        var formattedText = SmsService.FormatSmsText(_nextAppointments, smsText);
        
        var phone = _phoneString.ToPhone();
        MobileUnity.Resolve<IDeviceApi>().Text(phone, formattedText);
    }
}
