/*
 * Loads one appointment and everything shown beside it from local repositories: motives, assets,
 * notifications and, when the appointment has a patient, that patient's upcoming appointments,
 * relation and note and document counts. InitializeAsync reads the cache first. Unless asked for
 * cache only, it then runs RefreshAsync and reads the cache again only when at least one refresh
 * succeeded. The refresh helpers do their work off the UI thread and assign bound properties on
 * the main thread. Confirm and Reset send an edit action through the appointment web service and
 * reload on success, while DeleteSlot only reports the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;

namespace LannoTix.Core.ViewModels.Appointments;

public class AppointmentViewModel : PageViewModelBase, IHaveRelation, IHaveRefreshCommand
{
    public delegate void RelationUpdatedHandler(AppointmentViewModel vm);
    /// <summary>
    /// Raised by the Relation setter each time the relation reference changes, including when it
    /// becomes null, after the property-changed notification.
    /// </summary>
    public event RelationUpdatedHandler? RelationUpdated;

    /// <summary>
    /// Single-slot gate for RefreshAsync; together with the IsRefreshing check, a refresh requested
    /// while one is running returns false instead of queueing.
    /// </summary>
    private readonly SemaphoreSlim _refreshSemaphore = new(1);
    /// <summary>
    /// Set only by the two-argument constructor; the parameterless constructor leaves it at 0.
    /// </summary>
    private readonly int _appointmentId;

    /// <summary>
    /// Every repository is resolved while the instance is constructed, whichever constructor is
    /// used.
    /// </summary>
    private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
    private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
    private readonly NotificationRepository _notificationRepository = MobileUnity.Resolve<NotificationRepository>();
    private readonly MotiveRepository _motiveRepository = MobileUnity.Resolve<MotiveRepository>();
    private readonly AssetRepository _assetRepository = MobileUnity.Resolve<AssetRepository>();
    private readonly DocumentRepository _documentRepository = MobileUnity.Resolve<DocumentRepository>();
    private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
    private readonly PrescriptionRepository _prescriptionRepository = MobileUnity.Resolve<PrescriptionRepository>();
    private readonly PrescriberRepository _prescriberRepository = MobileUnity.Resolve<PrescriberRepository>();

    private PhysicianPatientRelation? _relation;

    private Appointment _appointment;
    public AppointmentViewModel() { }

    public AppointmentViewModel(int appointmentId, int patientId)
    {
        // This value is replaced by the appointment's own patient id once a cache read finds the
        // appointment.
        PatientId = patientId;
        _appointmentId = appointmentId;
    }

    /// <summary>
    /// Runs the whole load on the thread pool so repository work stays off the caller's thread.
    /// </summary>
    public async Task Initialize(bool onlyFromCache) => await Task.Run(() => InitializeAsync(onlyFromCache));
    public async Task InitializeAsync(bool onlyFromCache)
    {
        try
        {
            // The finally block clears IsBusy on the cache-only return, on failure and on success.
            IsBusy = true;
            await GetDataFromCache(_appointmentId);

            if (onlyFromCache)
            {
                return;
            }

            // False when offline, already refreshing or when every refresh call failed; the first
            // cache read then stands as the result.
            var result = await RefreshAsync();

            if (result)
            {
                await GetDataFromCache(_appointmentId);
            }
        }
        finally
        {
            IsBusy = false;
        }

    }


    /// <summary>
    /// If the appointment is not found, every other property keeps its previous value and only
    /// Appointment becomes null.
    /// </summary>
    private async Task<AppointmentViewModel> GetDataFromCache(int appointmentId)
    {
        Appointment = await GetAppointmentAndFill(appointmentId);

        if (Appointment == null)
        {
            return this;
        }

        await SetMotivesAndAssets(Appointment);

        // A null patient id gives 0, which skips the patient block, so a slot without a patient
        // shows no counts and leaves CanViewDocuments unchanged.
        PatientId = Appointment.PatientId.GetValueOrDefault();

        if (PatientId > 0)
        {
            // Cache reads use the upcoming appointments for the patient, whereas
            // RefreshAppointment assigns AllForPatient.
            Appointments = await _appointmentRepository.AllToComeForPatient(PatientId);
            Relation = await _patientRepository.One(PatientId);

            DocumentsCount = await _documentRepository.CountForPatient(PatientId);
            _noteCount = await _noteRepository.CountForPatient(PatientId);
            _appointmentNoteCount = await _appointmentRepository.NoteCount(PatientId);
            // The two counts are kept apart in fields and summed for display, for example 3
            // patient notes and 2 appointment notes give 5.
            NotesCount = _noteCount + _appointmentNoteCount;

            CanViewDocuments = true;
        }

        // Keyed by the constructor's appointment id field rather than the parameter, which is the
        // same value when called from InitializeAsync.
        Notifications = await _notificationRepository.AllForAppointment(_appointmentId);

        return this;
    }

    private async Task SetMotivesAndAssets(Appointment appointment)
    {
        // Stays null when the appointment has no motive list; null entries are skipped and labels
        // are sorted by their text.
        Motives = appointment.Motives?
            .Where(x => x != null)
            .Select(x => new ColorLabelViewModel(x.Motive))
            .OrderBy(x => x.Text)
            .ToList();

        Assets = await AppointmentHelper.GetAssetsBookingForAppointment(appointment);
    }

    /// <summary>
    /// Returns the stored appointment with motives, assets and prescriptions attached, or null when
    /// the repository has none with that id.
    /// </summary>
    private async Task<Appointment?> GetAppointmentAndFill(int appointmentId)
    {
        var appointment = await _appointmentRepository.One(appointmentId);

        if (appointment == null)
        {
            return null;
        }

        var userSettings = UserSettings.Current;

        // A private appointment is hidden when office sync is on and it belongs to another
        // physician who is missing from the office list or lacks private access; nothing in this
        // class sets the flag back to false.
        if (appointment.IsPrivate
            && userSettings.SyncOffice
            && appointment.PhysicianId != userSettings.OfficePhysicians.Current)
        {
            var physician = userSettings.OfficePhysicians?.Physicians?.FirstOrDefault(x => x.Id == appointment.PhysicianId);

            if (physician == null || !physician.HasAccessToPrivateAppointment)
            {
                HidePrivateAppointment = true;
            }
        }

        // These fills run before SetMotivesAndAssets reads appointment.Motives.
        await _motiveRepository.FillAppointment(appointment);
        await _assetRepository.FillAppointment(appointment);
        await _prescriptionRepository.FillAppointment(appointment);

        return appointment;
    }

    public async Task Refresh()
    {
        // Runs the refresh on the thread pool and discards its success flag.
        await Task.Run(RefreshAsync);
    }

    private async Task<bool> RefreshAsync()
    {
        if (IsRefreshing)
        {
            return false;
        }

        await _refreshSemaphore.WaitAsync();

        try
        {
            IsRefreshing = true;

            ShowProgressBar(true);

            // When offline this returns false; the finally block still hides the progress bar,
            // clears IsRefreshing and releases the semaphore.
            var connectivityService = MobileUnity.Resolve<IConnectivityService>();
            if (!connectivityService.IsConnected)
            {
                return false;
            }

            // The results are materialised as a list so that the patient refresh can be appended
            // afterwards.
            var results = (await TaskHelper.Run(
                RefreshNotifications,
                RefreshAppointment,
                () => _prescriberRepository.Refresh(true),
                () => _prescriptionRepository.Refresh(true),
                _noteRepository.Refresh,
                _documentRepository.Refresh))
                .ToList();

            // Runs after the others because RefreshAppointment may have changed PatientId,
            // including to 0 when the appointment disappeared.
            if (PatientId > 0)
            {
                results.Add(await RefreshPatients());
            }

            // True if any single call succeeded, for example notes failing while documents succeed
            // still counts as a successful refresh.
            return results.Any(x => x.IsSuccess);
        }
        finally
        {
            ShowProgressBar(false);

            IsRefreshing = false;
            _refreshSemaphore.Release();
        }
    }

    private async Task<IWebServiceBase> RefreshAppointment()
    {
        // On failure the service is returned untouched and no property changes.
        var service = await _appointmentRepository.Refresh();

        if (!service.IsSuccess)
        {
            return service;
        }

        var appointment = await GetAppointmentAndFill(_appointmentId);
        // The appointment is re-read after the repository refresh, so an appointment removed on
        // the server sets PatientId to 0 and skips the patient lookups.
        PatientId = appointment?.PatientId ?? 0;

        List<Appointment>? appointments = null;
        PhysicianPatientRelation? relation = null;

        if (PatientId > 0)
        {
            appointments = await _appointmentRepository.AllForPatient(PatientId);
            relation = await _patientRepository.One(PatientId);
        }

        // The lambda is async, so RefreshAppointment returns without waiting for motives and
        // assets to be set.
        App.InvokeOnMainThread(async () =>
        {
            Appointment = appointment;
            Appointments = appointments;
            Relation = relation;

            if (Appointment != null)
            {
                await SetMotivesAndAssets(appointment!);
            }
        });

        return service;
    }

    private async Task<IWebServiceBase> RefreshNotifications()
    {
        var service = await _notificationRepository.Refresh();

        if (!service.IsSuccess)
        {
            return service;
        }

        // Loaded on the worker thread; only the property assignment is sent to the main thread.
        var notifications = await _notificationRepository.AllForAppointment(_appointmentId);

        App.InvokeOnMainThread(() =>
        {
            Notifications = notifications;
        });

        return service;
    }

    private async Task<IWebServiceBase> RefreshPatients()
    {
        var service = await _patientRepository.Refresh();

        if (!service.IsSuccess)
        {
            return service;
        }

        // Uses PatientId as RefreshAppointment left it.
        var relation = await _patientRepository.One(PatientId);

        App.InvokeOnMainThread(() =>
        {
            Relation = relation;
        });

        return service;
    }


    public Appointment Appointment
    {
        get => _appointment;
        set
        {
            // Equal values raise nothing; otherwise the derived DateFormat, HourFormat and
            // IsPrivateAppointment are notified as well, since they read this field.
            if (Equals(_appointment, value))
            {
                return;
            }

            _appointment = value;

            RaisePropertyChanged(nameof(DateFormat));
            RaisePropertyChanged(nameof(HourFormat));
            RaisePropertyChanged(nameof(IsPrivateAppointment));
            RaisePropertyChanged(nameof(Appointment));
        }
    }

    private List<Appointment>? _appointments;
    public List<Appointment>? Appointments
    {
        get => _appointments;
        set
        {
            if (Equals(_appointments, value))
            {
                return;
            }

            _appointments = value;
            RaisePropertyChanged(nameof(Appointments));
        }

    }

    private List<ColorLabelViewModel>? _motives;
    public List<ColorLabelViewModel>? Motives
    {
        get => _motives;
        set
        {
            if (Equals(_motives, value))
            {
                return;
            }

            _motives = value;
            RaisePropertyChanged(nameof(Motives));
        }
    }

    private List<ColorLabelViewModel>? _assets;
    public List<ColorLabelViewModel>? Assets
    {
        get => _assets;
        set
        {
            if (Equals(_assets, value))
            {
                return;
            }

            _assets = value;
            RaisePropertyChanged(nameof(Assets));
        }
    }

    private int _notesCount;
    public int NotesCount
    {
        get => _notesCount;
        set
        {
            if (_notesCount == value)
            {
                return;
            }

            _notesCount = value;
            RaisePropertyChanged(nameof(NotesCount));
        }
    }

    private int _documentsCount;
    public int DocumentsCount
    {
        get => _documentsCount;
        set
        {
            if (_documentsCount == value)
            {
                return;
            }

            _documentsCount = value;
            RaisePropertyChanged(nameof(DocumentsCount));
        }
    }

    private bool _canViewDocuments;
    public bool CanViewDocuments
    {
        get => _canViewDocuments;
        set
        {
            if (_canViewDocuments == value)
            {
                return;
            }

            _canViewDocuments = value;
            RaisePropertyChanged(nameof(CanViewDocuments));
        }
    }

    /// <summary>
    /// The weekday name, day number without a leading zero and month name of the start, formatted
    /// with the culture from CultureInfoExtension.DateTimeUpperCase.
    /// </summary>
    public string? DateFormat => Appointment?.StartDateTime.ToString("dddd d MMMM", CultureInfoExtension.DateTimeUpperCase);

    /// <summary>
    /// 24-hour times without a leading zero on the hour, for example a slot from 9:05 to 14:30
    /// gives "9:05 - 14:30".
    /// </summary>
    public string? HourFormat => Appointment is null ? null : $"{Appointment.StartDateTime:H:mm} - {Appointment.EndDateTime:H:mm}";

    private int _patientId;
    public int PatientId
    {
        get => _patientId;
        // Private so that only the constructor and the load paths change the patient the screen is
        // tied to.
        private set
        {
            if (_patientId == value)
            {
                return;
            }

            _patientId = value;
            RaisePropertyChanged(nameof(PatientId));
        }
    }

    /// <summary>
    /// True only for an appointment with no patient and a non-empty subject.
    /// </summary>
    public bool IsPrivateAppointment => Appointment is not null
        && Appointment.PatientId == null
        && !string.IsNullOrEmpty(Appointment.Subject);

    private int _appointmentNoteCount;
    public PhysicianPatientRelation? Relation
    {
        get => _relation;
        set
        {
            if (Equals(_relation, value))
            {
                return;
            }

            _relation = value;
            RaisePropertyChanged(nameof(Relation));

            RelationUpdated?.Invoke(this);
        }
    }

    private IEnumerable<NotificationModel>? _notifications;
    private int _noteCount;
    public IEnumerable<NotificationModel>? Notifications
    {
        get => _notifications;
        set
        {
            if (Equals(_notifications, value))
            {
                return;
            }

            _notifications = value;
            RaisePropertyChanged(nameof(Notifications));
        }
    }

    private bool _hidePrivateAppointment;
    public bool HidePrivateAppointment
    {
        get => _hidePrivateAppointment;
        set
        {
            if (_hidePrivateAppointment == value)
            {
                return;
            }

            _hidePrivateAppointment = value;
            RaisePropertyChanged(nameof(HidePrivateAppointment));
        }
    }

    /// <summary>
    /// The appointment is reloaded from the server only when the edit succeeded.
    /// </summary>
    public async Task Confirm()
    {
        var result = await PutRdvModel(AppointmentAction.Confirm);

        if (result)
        {
            await Initialize(false);
        }
    }

    /// <summary>
    /// No reload follows; the caller receives the outcome and decides what to do.
    /// </summary>
    public async Task<bool> DeleteSlot()
    {
        return await PutRdvModel(AppointmentAction.DeleteSlot);
    }

    public async Task Reset()
    {
        var result = await PutRdvModel(AppointmentAction.Reset);

        if (result)
        {
            await Initialize(false);
        }
    }

    /// <summary>
    /// Returns false at once while a load is in progress.
    /// </summary>
    private async Task<bool> PutRdvModel(AppointmentAction appointmentAction)
    {
        if (IsBusy)
        {
            return false;
        }

        try
        {
            // VerificationAndLock comes from the base class; when it fails the method returns
            // false, and the finally block still runs.
            if (!await VerificationAndLock())
            {
                return false;
            }

            // Built from the appointment currently shown, with the requested action set on it.
            var model = new EditRdvModel(Appointment)
            {
                Action = appointmentAction
            };

            var apiService = MobileUnity.Resolve<IAppointmentWebService>();
            await apiService.Edit(model);

            // The success flag comes from SetMessageAndReturn applied to the service after Edit.
            return SetMessageAndReturn(apiService);
        }
        finally
        {
            // Releases ValidationSemaphore and clears IsBusy on every path that gets past the
            // IsBusy check.
            ValidationSemaphore.Release();
            IsBusy = false;
        }
    }
}
