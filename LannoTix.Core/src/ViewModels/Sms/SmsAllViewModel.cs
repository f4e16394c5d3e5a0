/*
 * Shows how many patients match a set of filters (office inclusion, upcoming appointments only, a
 * date range and one physician) and how many of them have a mobile number, then texts one shared
 * message to every matching patient from the device. RefreshStats fills the physician picker and
 * the two counts. Send takes the full patient list from the same filters, writes one bulk log
 * entry and sends the messages one by one with a pause between them. Both methods go through the
 * same one-slot semaphore and set IsRunning, so a refresh and a send never overlap.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using LannoTix.Core.Extensions;
using LannoTix.Core.Services;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using LannoTix.Core.Repositories;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using Mobile.Core.Helpers;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Interfaces;

namespace LannoTix.Core.ViewModels.Sms;

public class SmsAllViewModel : PageViewModelBase
{
#region Fields

    /// <summary>
    /// Starts with a default greeting, so Send has text to send even if the user never edits the
    /// message.
    /// </summary>
    private string _message = "Bonjour, c'est votre kiné";
    /// <summary>
    /// One slot, shared by RefreshStats and Send: a second caller waits for the first to finish
    /// rather than failing.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new (1);

    #endregion

#region Private proprties

    private int _patientCount;
    private int _patientWithMobile;
    private List<PickerItem<string>> _physicians;
    private PickerItem<string> _selectedPhysician;
    private bool _onlyWithComingAppointment;
    private bool _includeOffice;
    private DateTime? _start;
    private DateTime? _end;
    private string _feedBack;
    private bool _isRunning;
    /// <summary>
    /// Cleared in RefreshStats' finally block, whether or not the summary call worked, so later
    /// refreshes skip reloading physicians while a list is already present.
    /// </summary>
    private bool _firstLaunch = true;

    #endregion

#region Public properties

    public int PatientCount
    {
        get => _patientCount;
        set
        {
            if (_patientCount == value)
                return;
            _patientCount = value;
            RaisePropertyChanged();
        }
    }

    public int PatientWithMobile
    {
        get => _patientWithMobile;
        set
        {
            if (_patientWithMobile == value)
                return;
            _patientWithMobile = value;
            RaisePropertyChanged();
        }
    }

    public List<PickerItem<string>> Physicians
    {
        get => _physicians;
        set
        {
            if (Equals(_physicians, value))
                return;
            _physicians = value;
            RaisePropertyChanged();
        }
    }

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

    public bool OnlyWithComingAppointment
    {
        get => _onlyWithComingAppointment;
        set
        {
            if (_onlyWithComingAppointment == value)
                return;
            _onlyWithComingAppointment = value;
            RaisePropertyChanged();
        }
    }

    public bool IncludeOffice
    {
        get => _includeOffice;
        set
        {
            if (_includeOffice == value)
                return;
            _includeOffice = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? Start
    {
        get => _start;
        set
        {
            if (_start == value)
                return;
            _start = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? End
    {
        get => _end;
        set
        {
            if (_end == value)
                return;
            _end = value;
            RaisePropertyChanged();
        }
    }

    public string FeedBack
    {
        get => _feedBack;
        set
        {
            if (string.Equals(_feedBack, value))
                return;
            _feedBack = value;
            RaisePropertyChanged();
        }
    }

    public string Message
    {
        get => _message;
        set
        {
            if (string.Equals(_message, value))
                return;
            _message = value;
            RaisePropertyChanged();
        }
    }

    public bool IsRunning
    {
        get => _isRunning;
        set
        {
            if (_isRunning == value)
                return;
            _isRunning = value;
            RaisePropertyChanged();
        }
    }

#endregion

#region Constructor

    public SmsAllViewModel()
    {
    }

#endregion

#region Methods

    public async Task RefreshStats()
    {
        // Cleared before the connection check, so old progress text from a previous send goes away
        // even when offline.
        FeedBack = string.Empty;
        if (!IsConnected)
            return;

        // Waiting here means a refresh started during a send runs only after the send has released
        // the lock.
        await _semaphore.WaitAsync();

        try
        {
            IsRunning = true;
            // Physicians are loaded before the summary so that SelectedPhysician is set when its
            // key is passed as the physician filter.
            await SetPhysicians();
            var service = MobileUnity.Resolve<IPatientsSmsService>();
            // A null SelectedPhysician passes a null key as the physician filter.
            var result = await service.GetSummary(IncludeOffice, OnlyWithComingAppointment, Start, End, SelectedPhysician?.Key);

            // On failure the two counts keep their previous values and only the service's message
            // is shown.
            if (service.IsSuccess)
            {
                PatientCount = result.PatientsCount;
                PatientWithMobile = result.PatientsWithMobile;
            }
            else
                MessageBox.SetMessage(service);
        }
        finally
        {
            IsRunning = false;
            _firstLaunch = false;
            _semaphore.Release();
        }
    }

    /// <summary>
    /// Runs only on the first refresh or when no list exists yet, and passes true to the
    /// repository, as the by-day view model does for its force flag. It keeps the current list and
    /// selection when the physicians with reader access have the same keys as the entries already
    /// shown.
    /// </summary>
    private async Task SetPhysicians()
    {
        if (!_firstLaunch && Physicians != null)
            return;

        var repo = MobileUnity.Resolve<OfficeRepository>();
        // A null result leaves the picker unchanged.
        var officePhysicians = await repo.Get(true);

        if (officePhysicians == null)
            return;

        // Only physicians with access
        var physicians = officePhysicians.Physicians
            .Where(x => x.HasReaderAccess)
            .Select(x => new PickerItem<string>(x.Id, x.Name))
            .ToList();

        // A count difference is enough to replace the list without comparing keys.
        if (Physicians == null || physicians.Count != Physicians.Count)
        {
            SetPhysicians(physicians, officePhysicians);
            return;
        }

        var newPhysicians = physicians.Select(x => x.Key).ToList();
        var currentPhysicians = Physicians.Select(x => x.Key).ToList();

        // Same keys, maybe in another order: keeping the list also keeps what the user selected.
        if (newPhysicians.HasSameElements(currentPhysicians))
            return;

        SetPhysicians(physicians, officePhysicians);
    }

    /// <summary>
    /// Clears the selection before swapping the list, then selects the entry whose key is the
    /// office's Current physician (or the key of SelectedPhysician if it was set again in between).
    /// If no entry matches, for example when that physician has no reader access, the selection
    /// stays null.
    /// </summary>
    private void SetPhysicians(List<PickerItem<string>> physicians, OfficePhysicians officePhysicians)
    {
        SelectedPhysician = null;
        Physicians = physicians;
        var toSelect = SelectedPhysician == null ? officePhysicians.Current : SelectedPhysician.Key;
        var newPhysician = Physicians.FirstOrDefault(x => x.Key == toSelect);
        SelectedPhysician = newPhysician;
    }

    /// <summary>
    /// Returns true only after every patient has been handled. Each early exit (offline, permission
    /// refused, no SMS support, empty message, service failure) returns false.
    /// </summary>
    public async Task<bool> Send()
    {
        if (!IsConnected)
            return false;

        // Permission is asked before taking the lock, so the permission prompt never blocks a
        // refresh.
        var permissionGranted = await SmsService.AskPermissions();

        if (!permissionGranted)
            return false;

        await _semaphore.WaitAsync();

        try
        {
            IsRunning = true;
            var smsService = MobileUnity.Resolve<IDeviceSmsService>();

            if (!smsService.CanSendSms())
            {
                MessageBox.SetMessage(MessageType.Error, "Cet appareil ne semble pas pouvoir envoyer de SMS.");
                return false;
            }

            if (string.IsNullOrEmpty(Message))
            {
                MessageBox.SetMessage(MessageType.Warning, "Veuillez saisir un message à envoyer.");
                return false;
            }

            FeedBack = "Récupération des informations";

            var service = MobileUnity.Resolve<IPatientsSmsService>();
            var phones = await service.GetFull(IncludeOffice, OnlyWithComingAppointment, Start, End, SelectedPhysician?.Key);

            if (!service.IsSuccess)
            {
                MessageBox.SetMessage(service);
                return false;
            }

            // Taken as an array so the count and the indexing inside the loop work on one fixed
            // list.
            var phonesArray = phones.ToArray();
            var count = phonesArray.Length;
            // SmsSent records the number of patients returned, counted before any of them is
            // checked for a mobile number.
            var smsBulkLog = new SmsBulkLog
            {
                SmsSent = count,
                Date = DateTime.Now.ToUnspecified(),
                IsForOffice = IncludeOffice,
                Type = SmsType.AllPatients,
                IsManual = true,
                Text = Message
            };

            await MobileUnity.Resolve<SmsLogsRepository>().Add(smsBulkLog);
            FeedBack = "Envoi en cours";
            // The setting is in seconds: 3 gives 3000 ms, 0 gives no pause, and any negative value
            // falls back to 1000 ms.
            var delay = UserSettings.Current.DelayBetweenSms >= 0
                ? UserSettings.Current.DelayBetweenSms * 1000
                : 1000;

            for (var i = 0; i < count; i++)
            {
                // The pause comes before every message, the first one included, so 10 patients at
                // 2 s each take at least 20 s.
                await Task.Delay(delay);
                var patientPhone = phonesArray[i];
                // Takes the first number that is typed Mobile or whose text reads as a mobile
                // number. Null entries are skipped.
                var phoneNumber = patientPhone.PhoneNumbers.FirstOrDefault(x => x != null && (x.PhoneNumberType == PhoneNumberType.Mobile || x.Phone.IsMobilePhone()));

                // Patients without a usable mobile are skipped without updating FeedBack, so the
                // counter jumps over them.
                if (string.IsNullOrEmpty(phoneNumber?.Phone))
                    continue;

                smsService.SendSms(phoneNumber.Phone.ToPhone(), Message!);
                FeedBack = $"Envoi en cours : {i + 1}/{count}\nNe quittez pas l'application.";
            }

            // The final text stays on screen for 5 s, with IsRunning still true, before the method
            // returns.
            FeedBack = "Messages envoyés";
            await Task.Delay(5000);
            return true;
        }
        finally
        {
            IsRunning = false;
            _semaphore.Release();
        }
    }

#endregion
}
