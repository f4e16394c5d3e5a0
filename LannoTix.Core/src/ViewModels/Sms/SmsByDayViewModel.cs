/*
 * Lists one day's appointments as selectable items for a chosen physician, marks those already
 * texted according to local logs, and sends a message to each selected appointment, with the text
 * built per appointment. Initialize must be called first: the SmsType it stores decides the title,
 * the starting message, which settings key Message is saved under, and the type written to every
 * log. Refresh runs on a background task and reloads the physician list and then the appointments.
 * SendAll goes through a one-slot semaphore, writes a bulk log and calls SendSms for each item
 * with a pause between sends.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Maui.Controls;
using System.Collections.Generic;
using LannoTix.Core.Extensions;
using LannoTix.Core.Services;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using LannoTix.Core.Repositories;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.ViewModels.Sms;

public class SmsByDayViewModel : SmsSelectionViewModel<Appointment>
{
    #region Fields

    /// <summary>
    /// Set only by Initialize. It is Unknown until then, and while it is Unknown the Message setter
    /// saves no message key.
    /// </summary>
    private SmsType _type;
    private string? _message;
    private readonly SemaphoreSlim _semaphore = new (1);

    #endregion

    #region Constructor

    public SmsByDayViewModel()
    {
        // A single placeholder with a null key fills the picker until the office list arrives. Its
        // null key is sent to the web service as the physician filter.
        Physicians = new List<PickerItem<string>> { new (null, "Praticien courant") };

        // The refresh command forces the repository reload, while Initialize passes false.
        RefreshCommand = new Command(async () =>
        {
            await Refresh(true);
        });

        // Assigning the stored value back triggers no save, because the setter returns early when
        // the setting already matches.
        IncludeCancelledAppointments = UserSettings.SmsByDayIncludeCancelledAppointments;
    }

    #endregion

    #region Private properties

    private PickerItem<string> _selectedPhysician;
    private string _title;
    private bool _includeCancelledAppointments;

    #endregion

    #region Public properties

    public PickerItem<string> SelectedPhysician
    {
        get => _selectedPhysician;
        set
        {
            if (Equals(_selectedPhysician, value))
                return;
            _selectedPhysician = value;
            RaisePropertyChanged();
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value))
                return;
            _title = value;
            RaisePropertyChanged();
        }
    }

    public bool IncludeCancelledAppointments
    {
        get => _includeCancelledAppointments;
        set
        {
            if (_includeCancelledAppointments == value)
                return;
            _includeCancelledAppointments = value;
            RaisePropertyChanged();

            // Writes to settings only on a real change, so loading the stored value doesn't cause
            // a save.
            if (UserSettings.SmsByDayIncludeCancelledAppointments == value)
                return;
            UserSettings.SmsByDayIncludeCancelledAppointments = value;
            UserSettings.Save();
        }
    }

    public string? Message
    {
        get => _message;
        set
        {
            if (string.Equals(_message, value))
                return;
            _message = value;
            RaisePropertyChanged();

            // Initialize sets _type before assigning Message, so the loaded text is written back
            // under the key of the matching type.
            switch (_type)
            {
                case SmsType.Reminder:
                    UserSettings.LastMessageSmsReminder = value;
                    break;
                case SmsType.ByDay:
                    UserSettings.LastMessageSmsByDay = value;
                    break;
            }

            // Save is called even when _type is Unknown and no key was changed.
            UserSettings.Save();
        }
    }

    #endregion
    #region Methods

    public async Task Initialize(SmsType type)
    {
        _type = type;

        switch (type)
        {
            case SmsType.Unknown:
                break;
            case SmsType.Reminder:
                Title = "Rappel SMS manuel";
                // For reminders the last message used wins; when it is empty the custom reminder
                // text is used instead.
                Message = string.IsNullOrEmpty(UserSettings.LastMessageSmsReminder)
                    ? UserSettings.CustomSmsReminderText
                    : UserSettings.LastMessageSmsReminder;
                break;
            case SmsType.ByDay:
                Title = "Sms aux patients d'une journée";
                Message = UserSettings.LastMessageSmsByDay;
                break;
        }

        // Set before the refresh so the indicator shows right away. Refresh resets it in every
        // path.
        IsRefreshing = true;
        await Refresh(false);
    }

    private async Task Refresh(bool force)
    {
        // Runs on a thread-pool task, so the property setters below fire off the calling thread.
        await Task.Run(async () =>
        {
            // This branch returns before the try block, so it resets IsRefreshing itself and
            // clears the list.
            if (!IsConnected)
            {
                MessageBox.SetMessage(MessageType.Warning, "Veuillez vous connecter à internet.");
                Items = null;
                IsRefreshing = false;
                return;
            }

            try
            {
                await SetPhysicians(force);
                await GetAppointmentsFomService();
            }
            finally
            {
                IsRefreshing = false;
            }
        });
    }

    /// <summary>
    /// Unlike the all-patients version, this reloads on every refresh. The placeholder entry's null
    /// key never matches a real key, so the first successful load always replaces it. A null
    /// repository result keeps the current list.
    /// </summary>
    private async Task SetPhysicians(bool force)
    {
        var repo = MobileUnity.Resolve<OfficeRepository>();
        var officePhysicians = await repo.Get(force);

        if (officePhysicians == null)
            return;

        // Only physicians with access
        var physicians = officePhysicians.Physicians
            .Where(x => x.HasReaderAccess)
            .Select(x => new PickerItem<string> (x.Id, x.Name))
            .ToList();

        // A count difference is enough to replace the list without comparing keys.
        if (Physicians == null || physicians.Count != Physicians.Count)
        {
            SetPhysicians(physicians, officePhysicians);
            return;
        }

        var newPhysicians = physicians.Select(x => x.Key).ToList();
        var currentPhysicians = Physicians.Select(x => x.Key).ToList();

        if (newPhysicians.HasSameElements(currentPhysicians))
            return;

        SetPhysicians(physicians, officePhysicians);
    }

    private void SetPhysicians(List<PickerItem<string>> physicians, OfficePhysicians officePhysicians)
    {
        SelectedPhysician = null;
        Physicians = physicians;
        // If the office's Current physician is not among the entries with reader access, the
        // selection ends up null.
        var newPhysician = Physicians.FirstOrDefault(x => x.Key == officePhysicians.Current);
        SelectedPhysician = newPhysician;
    }

    /// <summary>
    /// Reloads only the appointments, keeping the physician list, and runs on the caller's thread
    /// rather than in Task.Run.
    /// </summary>
    public async Task UpdateAppointments()
    {
        try
        {
            IsRefreshing = true;
            await GetAppointmentsFomService();
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    /// <summary>
    /// Uses the base class's Date and the selected physician's key.
    /// </summary>
    private async Task GetAppointmentsFomService()
    {
        var appointmentWebService = MobileUnity.Resolve<IAppointmentWebService>();
        var smsOffice = await appointmentWebService.SmsForOfficeByDay(Date, SelectedPhysician?.Key, IncludeCancelledAppointments);

        // On failure, Items keeps its previous content and no message is shown.
        if (!appointmentWebService.IsSuccess)
            return;

        var appointmentItems = await smsOffice.ToAppointments();

        // Items are pre-selected only when the app is configured as the SMS app, and sorted by
        // start time.
        var appointments = appointmentItems
            .Select(x => new SelectionViewModel<Appointment>(x) { IsSelected = AppConfigMobile.IsSmsApp })
            .OrderBy(x => x.Info.StartDateTime).ToList();

        // Logs cover the half-open range from midnight of Date to midnight of the next day, for
        // the current type only.
        var smsLogs = await SmsLogRepository.SmsLogItems(Date.Date, Date.Date.AddDays(1), _type);
        // Pairs each log with the item whose appointment Id equals the log's AppointmentId.
        ConsolidateSentDate(appointments, (x, item) => x.AppointmentId == item.Info.Id, smsLogs);

        Items = appointments;
    }

    /// <summary>
    /// Permission is asked before taking the lock. The checks for SMS support, empty message and
    /// missing list run inside the lock, so the finally block always resets IsRunning.
    /// </summary>
    public async Task SendAll()
    {
        // The helper class is named in full to tell it apart from the SmsService used below for
        // CanSendSms and SendSms.
        var permissionGranted = await LannoTix.Core.Helpers.SmsService.AskPermissions();

        if (!permissionGranted)
            return;

        FeedBack = String.Empty;
        await _semaphore.WaitAsync();

        try
        {
            IsRunning = true;

            if (!SmsService.CanSendSms())
            {
                MessageBox.SetMessage(MessageType.Error, "Cet appareil ne semble pas pouvoir envoyer de SMS.");
                return;
            }

            if (string.IsNullOrEmpty(Message))
            {
                MessageBox.SetMessage(MessageType.Warning, "Veuillez saisir un message à envoyer.");
                return;
            }

            // A null list ends the method silently, with FeedBack already cleared.
            if (Items == null)
                return;

            FeedBack = "Envoi en cours";
            // Only items that are both selected and have a phone are sent, and both counts in the
            // bulk log use this filtered number.
            var appointments = Items.Where(x => x.IsSelected && x.Info.HasPhone).ToList();

            // The bulk log is written before any message is sent. Each SmsLogItem references it.
            var smsBulkLog = new SmsBulkLog
            {
                AppointmentCount = appointments.Count,
                SmsSent = appointments.Count,
                Date = DateTime.Now.ToUnspecified(),
                IsForOffice = false,
                Type = _type,
                CalendarDate = Date,
                IsManual = true,
                PhysicianName = SelectedPhysician?.DisplayValue,
                PhysicianId = SelectedPhysician?.Key,
                Text = Message
            };

            await SmsLogRepository.Add(smsBulkLog);
            // The setting is in seconds; a negative value falls back to 1000 ms.
            var delay = UserSettings.DelayBetweenSms >= 0 ? UserSettings.DelayBetweenSms * 1000 : 1000;

            for (var i = 0; i < appointments.Count; i++)
            {
                var item = appointments[i];
                await SendSms(item, smsBulkLog);
                FeedBack = $"Envoi en cours : {i + 1}/{appointments.Count}\nNe quittez pas l'application.";
                // Here the pause follows each send, so the last message is also followed by a
                // wait.
                await Task.Delay(delay);
            }

            FeedBack = "Messages envoyés";
            // The delay starts before the trace call, so the final text shows for at least 1 s, or
            // for as long as the trace takes.
            var task = Task.Delay(1000);
            await SmsTraceService.Send(smsBulkLog);
            await task;
        }
        finally
        {
            IsRunning = false;
            _semaphore.Release();
        }
    }

    /// <summary>
    /// Can be called for a single item with no bulk log, in which case the log item is built with a
    /// null bulk log.
    /// </summary>
    public async Task SendSms(SelectionViewModel<Appointment> selectionViewModel, SmsBulkLog smsBulkLog = null)
    {
        var appointment = selectionViewModel.Info;
        // Called before FormatSmsText, which builds the text from this appointment and the Message
        // template.
        appointment.SetOfficeNames();
        var phoneNumber = appointment.ReminderPhone.ToPhone();
        var message = LannoTix.Core.Helpers.SmsService.FormatSmsText(appointment, Message);

        SmsService.SendSms(phoneNumber, message);

        // Marks the item as sent at once, so the list updates before the log is stored.
        selectionViewModel.IsSent = true;
        selectionViewModel.SentDate = DateTime.Now;

        // Records the converted phone number and the view model's current type.
        var smsLogItem = new SmsLogItem(DateTime.Now, smsBulkLog, appointment, phoneNumber)
        {
            SmsType = _type,
            IsSuccess = true
        };

        await SmsLogRepository.Add(smsLogItem);
    }

    #endregion
}
