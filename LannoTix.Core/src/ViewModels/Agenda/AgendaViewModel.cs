/*
 * Drives the agenda screen: it loads the appointments of a window of days around a chosen date for
 * one physician, groups them with that window's notes into one AgendaDayModel per day, and keeps a
 * date strip (Dates) filled with per-day statistics. Initialize refreshes the repositories and
 * loads the first window and stats. Next, Previous, NavigateToDate, DateTapped, SetOrientation and
 * RefreshAppointments all reload through SetAppointments, which computes the window with
 * EndCalendarDate and skips the work when the window is unchanged and not forced.
 * GetAppointmentInfo fills the side panel for a tapped slot, and AppointmentAction sends a short
 * action to the web service and then reloads. A series mode keeps picked slots in SerieInfo and
 * reapplies them after each reload. Two semaphores serialize refreshes and tap-driven loads, and
 * several properties save themselves to UserSettings when they change.
 */
using System.Collections.Concurrent;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Table;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Repositories;
using LannoTix.Core.Views;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.Materials;

namespace LannoTix.Core.ViewModels.Agenda
{
    public class AgendaViewModel : PageViewModelBase
    {
        /// <summary>
        /// Number of days loaded on each side of a date for the strip statistics: for day D,
        /// AddStats asks for D-30 through D+30.
        /// </summary>
        private const int DatesSpan = 30;
        /// <summary>
        /// Lets only one RefreshAppointments body run at a time.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new(1);
        /// <summary>
        /// These repositories are resolved from the container when the field initializers run,
        /// which happens before the constructor body.
        /// </summary>
        private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
        private readonly MotiveRepository _motivesRepository = MobileUnity.Resolve<MotiveRepository>();
        private readonly AssetRepository _assetRepository = MobileUnity.Resolve<AssetRepository>();
        private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
        private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
        private readonly PrescriptionRepository _prescriptionRepository = MobileUnity.Resolve<PrescriptionRepository>();
        private readonly PrescriberRepository _prescriberRepository = MobileUnity.Resolve<PrescriberRepository>();
        /// <summary>
        /// Shared by GetAppointmentInfo and DateTapped, so a slot-info load and a date-tap load
        /// never overlap.
        /// </summary>
        private readonly SemaphoreSlim _tappedSemaphore = new(1);

        /// <summary>
        /// Tick count of the most recent DateTapped call. A call waiting on _tappedSemaphore
        /// compares its own ticks with this value to learn whether a later tap has overtaken it.
        /// </summary>
        private long _lastTapped;
        private bool _isLandScape;
        /// <summary>
        /// _minStart and _maxEnd bound the statistics range already loaded into Dates. The MaxValue
        /// and MinValue starting values mean that nothing has been loaded yet, and AddStats tests
        /// for exactly these values.
        /// </summary>
        private DateTime _minStart = DateTime.MaxValue;
        private DateTime _maxEnd = DateTime.MinValue;
        private readonly UserSettings _userSettings;

        private IEnumerable<Appointment> _appointments;
        private IList<AgendaDayModel> _appointmentsInfo;
        private Color _infoButtonColor;
        private Color _actionsButtonColor;
        private string _actionTitle;
        private string _actionMessage;
        private Patient _patientInfo;
        private string _subject;
        private List<ColorLabelViewModel> _motives;
        private List<ColorLabelViewModel> _assets;
        private bool _isAppointmentSerie;
        private SerieInfoViewModel _serieInfo;
        private string _serieText;
        /// <summary>
        /// Bound date shown by the view; navigation and refresh start from it.
        /// </summary>
        private DateTime _currentDate;
        /// <summary>
        /// Number of days in the visible window. EndCalendarDate sets it from the orientation
        /// setting.
        /// </summary>
        private int _nbDays;
        private ObservableRangeCollection<DateInfo> _dates;
        private bool _isPullToRefreshing;
        private bool _isAppointmentInfoRefreshing;
        private string _title;
        private List<OfficePhysician> _officePhysicians;
        private string _userId;
        /// <summary>
        /// _start and _end are the window that SetAppointments loaded last. Comparing against them
        /// lets an unforced reload of the same window be skipped, and SetAppointmentSerie rebuilds
        /// the day models over this same range.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        /// <summary>
        /// Set before waiting on _refreshSemaphore, so a second refresh that arrives while one is
        /// running returns at once instead of queueing behind it.
        /// </summary>
        private bool _isRefreshing;
        /// <summary>
        /// Notes for the loaded window; RefreshAppointmentInfo splits them per day.
        /// </summary>
        private IList<TableNote> _notes;
        /// <summary>
        /// Selected day with the time removed. It marks the current day in AgendaDayModel and
        /// supplies the single-day title.
        /// </summary>
        private DateTime _date;

        /// <summary>
        /// Sets up state from the saved settings and the injected clock, then picks the physician
        /// to show. Data is only loaded later, by Initialize.
        /// </summary>
        public AgendaViewModel()
        {
            _userSettings = UserSettings.Current;

            // Assigning the backing fields instead of the properties avoids the setters writing
            // the same values back to UserSettings and saving them.
            _agendaColor = _userSettings.AgendaColor;
            _agendaNavigationBarStats = _userSettings.AgendaNavigationBarStats;

            var now = MobileUnity.Resolve<IDateTimeService>().Now;

            CurrentDate = now;

            Dates = [];

            IsStatsPanelHidden = _userSettings.IsStatsPanelHidden;

            // Only physicians with reader access can be picked.
            OfficePhysicians = _userSettings.OfficePhysicians.Physicians.Where(x => x.HasReaderAccess).ToList();

            // Because _showInfoPanel starts false, assigning true goes through the setter, which
            // also sets the two button colors.
            ShowInfoPanel = true;

            SetPhysician();
        }

        /// <summary>
        /// Chooses the saved physician if it is still in the list with reader access, otherwise the
        /// office's current physician, otherwise the first in the list. The choice goes through the
        /// setter, which saves its Id back to settings.
        /// </summary>
        private void SetPhysician()
        {
            if (!string.IsNullOrEmpty(_userSettings.SelectedPhysician))
            {
                SelectedOfficePhysician = OfficePhysicians.FirstOrDefault(x => x.Id == _userSettings.SelectedPhysician && x.HasReaderAccess);
            }

            SelectedOfficePhysician ??= OfficePhysicians.FirstOrDefault(x => x.Id == _userSettings.OfficePhysicians.Current) ?? OfficePhysicians.FirstOrDefault();
        }

        /// <summary>
        /// Task.Run moves the whole loading sequence onto the thread pool, and the returned task
        /// completes when that sequence ends.
        /// </summary>
        public async Task Initialize()
        {
            await Task.Run(InitializeAsync);
        }

        /// <summary>
        /// Assets and motives are refreshed before SetAppointments, which fills each loaded
        /// appointment from these two repositories. The final Refresh then pulls appointments,
        /// notes, prescribers and prescriptions and reloads the window and statistics with force
        /// set.
        /// </summary>
        private async Task InitializeAsync()
        {
            await _assetRepository.Refresh(false);

            await _motivesRepository.Refresh(false);

            await SetAppointments(CurrentDate, false);

            await AddStats(CurrentDate);

            await _noteRepository.Refresh();

            await Refresh();
        }

        private AgendaColor _agendaColor;

        /// <summary>
        /// Saved to UserSettings as soon as it changes.
        /// </summary>
        public AgendaColor AgendaColor
        {
            get => _agendaColor;
            set
            {
                if (Equals(_agendaColor, value))
                {
                    return;
                }

                _agendaColor = value;
                RaisePropertyChanged();

                UserSettings.Current.AgendaColor = value;
                UserSettings.Current.Save();
            }
        }

        private AppointmentStatus _agendaNavigationBarStats;

        /// <summary>
        /// Status whose counts AddStats and RefreshDatesStats put into each date of the strip. The
        /// setter only saves the value; the counts already in Dates change the next time
        /// RefreshDatesStats runs.
        /// </summary>
        public AppointmentStatus AgendaNavigationBarStats
        {
            get => _agendaNavigationBarStats;
            set
            {
                if (Equals(_agendaNavigationBarStats, value))
                {
                    return;
                }

                _agendaNavigationBarStats = value;
                RaisePropertyChanged();

                UserSettings.Current.AgendaNavigationBarStats = value;
                UserSettings.Current.Save();
            }
        }

        /// <summary>
        /// Raising a change needs a new reference, so the series methods build a list copy and
        /// assign that copy back.
        /// </summary>
        public IEnumerable<Appointment> Appointments
        {
            get => _appointments;
            set
            {
                if (Equals(_appointments, value))
                {
                    return;
                }
                _appointments = value;
                RaisePropertyChanged();
            }
        }

        public IList<AgendaDayModel> AppointmentsInfo
        {
            get => _appointmentsInfo;
            set
            {
                if (Equals(_appointmentsInfo, value))
                {
                    return;
                }
                _appointmentsInfo = value;
                RaisePropertyChanged();
            }
        }

        bool _showInfoPanel;

        /// <summary>
        /// Switches the info and actions tabs. The active tab's button is white and the other is
        /// silver.
        /// </summary>
        public bool ShowInfoPanel
        {
            get => _showInfoPanel;
            set
            {
                if (_showInfoPanel == value)
                {
                    return;
                }
                _showInfoPanel = value;
                RaisePropertyChanged();

                if (value)
                {
                    InfoButtonColor = MaterialHelper.EnumToColor(MaterialColorEnum.White);
                    ActionsButtonColor = MaterialHelper.EnumToColor(MaterialColorEnum.Silver);
                }
                else
                {
                    InfoButtonColor = MaterialHelper.EnumToColor(MaterialColorEnum.Silver);
                    ActionsButtonColor = MaterialHelper.EnumToColor(MaterialColorEnum.White);
                }
            }
        }

        public Color InfoButtonColor
        {
            get => _infoButtonColor;
            set
            {
                if (Equals(_infoButtonColor, value))
                {
                    return;
                }
                _infoButtonColor = value;
                RaisePropertyChanged();
            }
        }

        public Color ActionsButtonColor
        {
            get => _actionsButtonColor;
            set
            {
                if (Equals(_actionsButtonColor, value))
                {
                    return;
                }
                _actionsButtonColor = value;
                RaisePropertyChanged();
            }
        }

        public string ActionTitle
        {
            get => _actionTitle;
            set
            {
                if (string.Equals(_actionTitle, value, StringComparison.Ordinal))
                {
                    return;
                }
                _actionTitle = value;
                RaisePropertyChanged();
            }
        }

        public string ActionMessage
        {
            get => _actionMessage;
            set
            {
                if (string.Equals(_actionMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _actionMessage = value;
                RaisePropertyChanged();
            }
        }

        private AppointmentInfoViewModel _appointmentInfo;

        /// <summary>
        /// A new value clears any previous action message. It sets ActionTitle from the status
        /// lookup, or to null when there is no info or no appointment.
        /// </summary>
        public AppointmentInfoViewModel AppointmentInfo
        {
            get => _appointmentInfo;
            set
            {
                if (Equals(_appointmentInfo, value))
                {
                    return;
                }
                _appointmentInfo = value;
                RaisePropertyChanged();
                ActionMessage = null;
                ActionTitle = value?.Appointment == null ? null : Dictionaries.AppointmentStatusTitle[value.Appointment.Status]?.ToString();
            }
        }

        public Patient PatientInfo
        {
            get => _patientInfo;
            set
            {
                if (Equals(_patientInfo, value))
                {
                    return;
                }
                _patientInfo = value;
                RaisePropertyChanged();
            }
        }

        public string Subject
        {
            get => _subject;
            set
            {
                if (string.Equals(_subject, value, StringComparison.Ordinal))
                {
                    return;
                }
                _subject = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Motives
        {
            get => _motives;
            set
            {
                if (Equals(_motives, value))
                {
                    return;
                }
                _motives = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Assets
        {
            get => _assets;
            set
            {
                if (Equals(_assets, value))
                {
                    return;
                }
                _assets = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Sends a short action for the selected appointment. It returns false and sets
        /// ActionMessage when offline, when no slot is selected, or when the web service reports
        /// failure. On success it reloads the window and the same appointment's info. It returns
        /// true only for Free or HideInAgenda. GetAppointmentInfo clears
        /// IsAppointmentInfoRefreshing in its own finally, so the flag can drop before this method
        /// ends.
        /// </summary>
        public async Task<bool> AppointmentAction(AppointmentShortAction action)
        {
            IsAppointmentInfoRefreshing = true;

            try
            {
                ActionMessage = null;

                if (!IsConnected)
                {
                    ActionMessage = "Connectez-vous à internet";
                    return false;
                }

                if (AppointmentInfo?.Appointment == null)
                {
                    ActionMessage = "Sélectionnez un créneau";
                    return false;
                }

                var rdvEnLigneServices = MobileUnity.Resolve<IAppointmentWebService>();

                // The id is kept in a local and passed to GetAppointmentInfo, which sets
                // AppointmentInfo to null before loading again.
                var rdvId = AppointmentInfo.Appointment.Id;

                await rdvEnLigneServices.AppointmentAction(rdvId, action);

                if (!rdvEnLigneServices.IsSuccess)
                {
                    ActionMessage = rdvEnLigneServices.Message;
                    return false;
                }

                // Passing false sets IsRefreshing, and the repositories are pulled again before
                // the window reloads, so the changed slot shows its new state.
                await RefreshAppointments(false);

                await GetAppointmentInfo(rdvId);

                return action == AppointmentShortAction.Free || action == AppointmentShortAction.HideInAgenda;
            }
            finally
            {
                IsAppointmentInfoRefreshing = false;
            }
        }

        public bool IsAppointmentSerie
        {
            get => _isAppointmentSerie;
            set
            {
                if (_isAppointmentSerie == value)
                {
                    return;
                }
                _isAppointmentSerie = value;
                RaisePropertyChanged();
            }
        }

        public SerieInfoViewModel SerieInfo
        {
            get => _serieInfo;
            set
            {
                if (Equals(_serieInfo, value))
                {
                    return;
                }
                _serieInfo = value;
                RaisePropertyChanged();
            }
        }

        public string SerieText
        {
            get => _serieText;
            set
            {
                if (string.Equals(_serieText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _serieText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Calling it again while a series is active does nothing, so an existing SerieInfo and its
        /// picked slots are kept.
        /// </summary>
        public void StartSerie()
        {
            if (IsAppointmentSerie)
            {
                return;
            }

            IsAppointmentSerie = true;
            SerieInfo = new SerieInfoViewModel(this);
        }

        /// <summary>
        /// Toggles a tapped slot in the series. New slots (IsNewSerie) are matched by start time
        /// and Id 0, and existing appointments by Id. Changes go to a copy of Appointments, and
        /// SetAppointmentSerie publishes that copy and rebuilds the day models.
        /// </summary>
        public void UpdateSerie(TimeAppointment timeAppointment)
        {
            var appointments = Appointments.ToList();

            var tappedAppointment = timeAppointment.Appointment;

            if (tappedAppointment.IsNewSerie)
            {
                // A second tap on the same empty start time finds the slot added by the first tap
                // and removes it from both lists, which makes the tap a toggle.
                var newSerieInfo = SerieInfo.Appointments.FirstOrDefault(x => x.StartDateTime == tappedAppointment.StartDateTime && x.Id == 0);

                if (newSerieInfo != null)
                {
                    SerieInfo.Appointments.Remove(newSerieInfo);
                    appointments.Remove(newSerieInfo);
                }
                else
                {
                    tappedAppointment.IsSelected = true;
                    // The end comes from the tapped time plus the series duration: a tap at 9:00
                    // with NewDuration 20 ends at 9:20.
                    tappedAppointment.EndDateTime = timeAppointment.StartDateTime.AddMinutes(SerieInfo.ManyRdvModel.NewDuration);
                    appointments.Add(tappedAppointment);
                    SerieInfo.Appointments.Add(tappedAppointment);
                }
            }
            else
            {
                var currentAppointment = appointments.FirstOrDefault(x => x.Id == tappedAppointment.Id);

                if (currentAppointment != null)
                {
                    currentAppointment.IsSelected = !currentAppointment.IsSelected;

                    if (currentAppointment.IsSelected)
                    {
                        // The first existing appointment picked sets the series duration from its
                        // length. A 10:00–10:45 slot gives 45, and later picks are stretched or
                        // shortened to 45 minutes.
                        if (!SerieInfo.Appointments.Any())
                        {
                            SerieInfo.ManyRdvModel.NewDuration = (int)(currentAppointment.EndDateTime - currentAppointment.StartDateTime).TotalMinutes;
                        }

                        // The original end is kept so that deselecting or removing the slot can
                        // restore it. NewEndForSerie lets SetSerieInfo reapply the new end after a
                        // reload.
                        currentAppointment.OldEndForSerie = currentAppointment.EndDateTime;
                        currentAppointment.EndDateTime = currentAppointment.StartDateTime.AddMinutes(SerieInfo.ManyRdvModel.NewDuration);
                        currentAppointment.NewEndForSerie = currentAppointment.EndDateTime;
                        SerieInfo.Appointments.Add(currentAppointment);
                    }
                    else
                    {
                        // Deselecting gives the slot back its original end and removes it from the
                        // series.
                        var serieAppointment = SerieInfo.Appointments.FirstOrDefault(x => x.Id == currentAppointment.Id);

                        if (serieAppointment != null)
                        {
                            currentAppointment.EndDateTime = serieAppointment.OldEndForSerie;
                            SerieInfo.Appointments.Remove(serieAppointment);
                        }
                    }
                }
            }

            SetAppointmentSerie(appointments);
        }

        /// <summary>
        /// Removes one appointment from the series without needing a tap on the grid. New slots (Id
        /// 0) are found by start time and dropped. Existing ones get their saved end back and are
        /// unselected, using their own OldEndForSerie when the series entry is missing.
        /// </summary>
        public void RemoveAppointmentSerie(Appointment appointment)
        {
            var appointments = Appointments.ToList();

            if (appointment.Id == 0)
            {
                var newSerieInfo = SerieInfo.Appointments.FirstOrDefault(x => x.StartDateTime == appointment.StartDateTime && x.Id == 0);

                if (newSerieInfo != null)
                {
                    SerieInfo.Appointments.Remove(newSerieInfo);
                    appointments.Remove(newSerieInfo);
                }
            }
            else
            {
                var serieAppointment = SerieInfo.Appointments.FirstOrDefault(x => x.Id == appointment.Id);
                var currentAppointment = appointments.FirstOrDefault(x => x.Id == appointment.Id);

                if (currentAppointment != null)
                {
                    currentAppointment.EndDateTime = (serieAppointment ?? currentAppointment).OldEndForSerie;
                    currentAppointment.IsSelected = false;
                }

                if (serieAppointment != null)
                {
                    SerieInfo.Appointments.Remove(serieAppointment);
                }
            }

            SetAppointmentSerie(appointments);
        }

        /// <summary>
        /// Updates the count text, publishes the list and rebuilds the day models for the last
        /// loaded window without fetching again.
        /// </summary>
        private void SetAppointmentSerie(List<Appointment> appointments)
        {
            SerieText = SerieInfo.Appointments.Count == 0 ? "Aucun rendez-vous" : $"{SerieInfo.Appointments.Count} rendez-vous";
            Appointments = appointments;
            RefreshAppointmentInfo(_start, _end);
        }

        /// <summary>
        /// SerieInfo is cleared before Refresh, so SetSerieInfo returns early and the reloaded
        /// appointments come back without series ends or selections.
        /// </summary>
        public async Task StopSerie()
        {
            if (!IsAppointmentSerie)
            {
                return;
            }

            IsAppointmentSerie = false;
            SerieInfo = null;
            await Refresh();
        }

        public DateTime CurrentDate
        {
            get => _currentDate;
            set
            {
                if (Equals(_currentDate, value))
                {
                    return;
                }
                _currentDate = value;
                RaisePropertyChanged();
            }
        }

        public int NbDays
        {
            get => _nbDays;
            set
            {
                if (_nbDays == value)
                {
                    return;
                }
                _nbDays = value;
                RaisePropertyChanged();
            }
        }

        public ObservableRangeCollection<DateInfo> Dates
        {
            get => _dates;
            set
            {
                if (Equals(_dates, value))
                {
                    return;
                }
                _dates = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPullToRefreshing
        {
            get => _isPullToRefreshing;
            set
            {
                if (_isPullToRefreshing == value)
                {
                    return;
                }
                _isPullToRefreshing = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAppointmentInfoRefreshing
        {
            get => _isAppointmentInfoRefreshing;
            set
            {
                if (_isAppointmentInfoRefreshing == value)
                {
                    return;
                }
                _isAppointmentInfoRefreshing = value;
                RaisePropertyChanged();
            }
        }

        private bool _isStatsPanelHidden;

        public bool IsStatsPanelHidden
        {
            get => _isStatsPanelHidden;
            set
            {
                if (_isStatsPanelHidden == value)
                {
                    return;
                }
                _isStatsPanelHidden = value;
                RaisePropertyChanged();

                UserSettings.Current.IsStatsPanelHidden = value;
                UserSettings.Current.Save();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged();
            }
        }

        public List<OfficePhysician> OfficePhysicians
        {
            get => _officePhysicians;
            set
            {
                if (Equals(_officePhysicians, value))
                {
                    return;
                }
                _officePhysicians = value;
                RaisePropertyChanged();
            }
        }

        private OfficePhysician _selectedOfficePhysician;

        /// <summary>
        /// Saves the chosen physician's Id at once. The agenda is not reloaded here;
        /// SetAppointments reads this value on its next load.
        /// </summary>
        public OfficePhysician SelectedOfficePhysician
        {
            get => _selectedOfficePhysician;
            set
            {
                if (Equals(_selectedOfficePhysician, value))
                {
                    return;
                }

                _selectedOfficePhysician = value;
                RaisePropertyChanged();

                _userSettings.SelectedPhysician = value.Id;
                _userSettings.Save();
            }
        }

        /// <summary>
        /// Id whose appointments are loaded; only SetAppointments assigns it.
        /// </summary>
        public string UserId
        {
            get => _userId;
            private set
            {
                if (string.Equals(_userId, value, StringComparison.Ordinal))
                {
                    return;
                }
                _userId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Stored only in UserSettings. When true and a physician is selected, SetAppointments
        /// loads that physician's agenda and shows the physician's name as the title.
        /// </summary>
        public bool SyncOffice
        {
            get => _userSettings.SyncOffice;
            set
            {
                if (SyncOffice == value)
                {
                    return;
                }

                _userSettings.SyncOffice = value;
                _userSettings.Save();

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Loads the side panel for one appointment, one call at a time on _tappedSemaphore. All
        /// shown fields are cleared first, so the panel stays empty if Info returns null. The
        /// appointment is filled with assets, motives and prescriptions and given office names
        /// before AppointmentInfo is set. Subject starts as "H:mm - subject", for example "14:05 -
        /// ...". It is replaced by the patient's last and first name when the patient is found, or
        /// by "Libre" for an available slot with no patient.
        /// </summary>
        public async Task GetAppointmentInfo(int id)
        {
            await _tappedSemaphore.WaitAsync();

            try
            {
                IsAppointmentInfoRefreshing = true;

                Subject = null;

                AppointmentInfo = null;

                PatientInfo = null;

                Motives = null;

                Assets = null;

                var appointmentInfo = await _appointmentRepository.Info(id);

                if (appointmentInfo is null)
                {
                    return;
                }

                var currentAppointment = appointmentInfo.Appointment;

                if (currentAppointment is not null)
                {
                    Subject = $"{currentAppointment.StartDateTime:H:mm} - {currentAppointment.Subject}";

                    await _assetRepository.FillAppointment(currentAppointment);

                    await _motivesRepository.FillAppointment(currentAppointment);

                    await _prescriptionRepository.FillAppointment(currentAppointment);

                    currentAppointment.SetOfficeNames();

                    // Null motive entries are skipped and the rest are sorted by label. Motives
                    // stays null when the appointment has no motive list.
                    Motives = currentAppointment.Motives?.Where(x => x != null).Select(x => new ColorLabelViewModel(x.Motive)).OrderBy(x => x.Text).ToList();

                    Assets = await AppointmentHelper.GetAssetsBookingForAppointment(currentAppointment);
                }

                if (appointmentInfo.PreviousAppointment != null)
                {
                    appointmentInfo.PreviousAppointment.SetOfficeNames();
                }

                if (appointmentInfo.NextAppointment?.Any() == true)
                {
                    appointmentInfo.NextAppointment.SetOfficeNames();
                }

                // Assigned after filling, so the setter's ActionTitle lookup sees the
                // appointment's final status.
                AppointmentInfo = appointmentInfo;

                if (currentAppointment?.PatientId != null)
                {
                    PatientInfo = await _patientRepository.OnePatient(currentAppointment.PatientId.Value);

                    if (PatientInfo is not null)
                    {
                        Subject = $"{currentAppointment.StartDateTime:H:mm} - {PatientInfo.LastName} {PatientInfo.FirstName}";
                    }
                }
                else if (currentAppointment?.Status == AppointmentStatus.Available)
                {
                    Subject = $"{currentAppointment.StartDateTime:H:mm} - Libre";
                }
            }
            finally
            {
                IsAppointmentInfoRefreshing = false;

                _tappedSemaphore.Release();
            }
        }

        /// <summary>
        /// When NbDays is 5 or more, the window is aligned on a week by EndCalendarDate, so one
        /// step is 7 days. Otherwise the step is the day count: with 3 days, the date moves forward
        /// 3.
        /// </summary>
        public async Task Next()
        {
            var daysToAdd = NbDays >= 5 ? 7 : NbDays;

            await NavigateToDate(CurrentDate.AddDays(daysToAdd));
        }

        public async Task Previous()
        {
            var daysToAdd = NbDays >= 5 ? 7 : NbDays;

            await NavigateToDate(CurrentDate.AddDays(-daysToAdd));
        }

        /// <summary>
        /// The day count depends on orientation, so a change forces a reload even when the date
        /// stays the same.
        /// </summary>
        public async Task SetOrientation(bool isLandScape)
        {
            if (isLandScape == _isLandScape)
            {
                return;
            }

            _isLandScape = isLandScape;

            await SetAppointments(CurrentDate, true);
        }

        /// <summary>
        /// CurrentDate is set on the main thread for the bindings. SetAppointments and AddStats use
        /// the date parameter, so they do not depend on when that assignment runs.
        /// </summary>
        public async Task NavigateToDate(DateTime date)
        {
            App.InvokeOnMainThread(() => CurrentDate = date);

            await SetAppointments(date, false);

            await AddStats(date);
        }

        /// <summary>
        /// Debounces quick taps. Each call stamps _lastTapped before waiting, and after it gets the
        /// semaphore only a call whose stamp is still the latest goes on. A tap overtaken while
        /// waiting returns without loading.
        /// </summary>
        public async Task DateTapped(DateTime date)
        {
            var currentTapped = DateTime.Now.Ticks;

            _lastTapped = currentTapped;

            await _tappedSemaphore.WaitAsync();

            date = date.Date;

            try
            {
                if (_lastTapped != currentTapped)
                {
                    return;
                }

                // Comme NavigateToDate : les glissements et le rafraîchissement partent de la date choisie.
                App.InvokeOnMainThread(() => CurrentDate = date);
                await SetAppointments(date, false);

                await AddStats(date.AddDays(-DatesSpan), date.AddDays(DatesSpan));
            }
            finally
            {
                _tappedSemaphore.Release();
            }
        }

        /// <summary>
        /// Asks for the DatesSpan days on each side of the date.
        /// </summary>
        private async Task AddStats(DateTime currentDate)
        {
            await AddStats(currentDate.AddDays(-DatesSpan), currentDate.AddDays(DatesSpan));
        }

        /// <summary>
        /// Appends to Dates only the part of the requested range not yet loaded. First call for D:
        /// the head branch is skipped because _minStart is still MaxValue, _maxEnd becomes D+30,
        /// the else branch sets _minStart to D-30, and D-30..D+30 is fetched. A later call for D+10
        /// fetches only D+31..D+40. A call for D-10 fetches D-40..D-31 and moves _minStart to D-40.
        /// </summary>
        private async Task AddStats(DateTime startDate, DateTime endDate)
        {
            if (startDate >= _minStart && endDate <= _maxEnd)
            {
                return;
            }

            // When the request reaches earlier than the loaded range, only the missing head is
            // fetched by ending it the day before the current lower bound. In that branch
            // _minStart itself is not moved.
            if (startDate < _minStart && _minStart != DateTime.MaxValue)
            {
                endDate = _minStart.AddDays(-1);
            }
            else if (endDate > _maxEnd && _maxEnd == DateTime.MinValue)
            {
                _maxEnd = endDate;
            }

            // When the request reaches later than the loaded range, only the missing tail is
            // fetched by starting it the day after the current upper bound, which then moves to
            // endDate. The block above moves _maxEnd only on the first call.
            if (endDate > _maxEnd && _maxEnd != DateTime.MinValue)
            {
                startDate = _maxEnd.AddDays(1);
                _maxEnd = endDate;
            }
            else if (startDate < _minStart)
            {
                _minStart = startDate;
            }

            // Statistics are for the loaded UserId and the status chosen for the navigation bar.
            var list = (await _appointmentRepository.Statistics(startDate, endDate, _agendaNavigationBarStats, UserId)).ToList();

            // When nothing is returned, Dates is left as it is, although the bounds above have
            // already moved.
            if (!list.Any())
            {
                return;
            }

            var dates = list.Select(x => new DateInfo(x.Date, true)
            {
                Stats = x.Stat,
                AppointmentStatus = _agendaNavigationBarStats
            }).ToList();

            if (Dates == null)
            {
                Dates = new ObservableRangeCollection<DateInfo>(dates);
            }
            else
            {
                // Dates is bound to the view, so items are added on the main thread.
                App.InvokeOnMainThread(() => Dates.AddRange(dates));
            }
        }

        /// <summary>
        /// The getter builds a new Command on each read. Waiting on a 500 ms delay together with
        /// the refresh keeps the pull indicator visible at least that long. IsRefreshing is not set
        /// on this path because IsPullToRefreshing drives the indicator.
        /// </summary>
        public Command RefreshCommand => new(async () =>
        {
            try
            {
                IsPullToRefreshing = true;

                await Task.WhenAll(RefreshAppointments(true), Task.Delay(500));
            }
            finally
            {
                IsPullToRefreshing = false;
            }
        });

        public async Task Refresh()
        {
            await RefreshAppointments(false);
        }

        /// <summary>
        /// Makes the bindings read SyncOffice from settings and the physician list again.
        /// </summary>
        public void ResetItems()
        {
            RaisePropertyChanged(() => SyncOffice);
            RaisePropertyChanged(() => OfficePhysicians);
        }

        /// <summary>
        /// Loads the window that contains the date. An unforced call for the same window returns
        /// early, but _date is still updated. It chooses the physician and title, loads
        /// appointments, masks private subjects when needed, loads notes, fills motives and assets
        /// and rebuilds the day models.
        /// </summary>
        private async Task SetAppointments(DateTime date, bool force)
        {
            _date = date.Date;

            var start = EndCalendarDate(_date, out var end);

            if (force is false && start == _start && end == _end)
            {
                return;
            }

            _start = start;
            _end = end;

            var physician = SelectedOfficePhysician;
            string userId;

            if (_userSettings.SyncOffice && physician is not null)
            {
                Title = physician.Name;
                userId = physician.Id;
            }
            else
            {
                // A single-day view gets the long formatted date as its title; any wider view gets
                // "Agenda".
                Title = NbDays == 1 ? _date.ToString("dddd d MMMM", CultureInfoExtension.DateTimeUpperCase) : "Agenda";
                userId = _userSettings.OfficePhysicians.Current;
            }

            if (userId != UserId)
            {
                ResetCache();
                UserId = userId;
            }

            await SetAppointments(start, end, userId);

            // For a physician without private-appointment access, private subjects are replaced
            // after every load, because each fetch brings back the real subject.
            if (physician is not null && physician.HasAccessToPrivateAppointment is false)
            {
                Appointments.Where(x => x.IsPrivate).ForEach(x => x.Subject = "Privé");
            }

            _notes = await _noteRepository.AllForAgendaPeriod(start, end, userId);

            await _motivesRepository.FillAppointments(Appointments);

            await _assetRepository.FillAppointments(Appointments);

            RefreshAppointmentInfo(start, end);
        }

        /// <summary>
        /// Builds one AgendaDayModel per day from start to end inclusive, including days with no
        /// appointments; a 3-day window gives 3 entries. The start is a midnight, so each i matches
        /// the Date keys of the groups. Notes are taken in the half-open range [i, i+1 day).
        /// </summary>
        private void RefreshAppointmentInfo(DateTime start, DateTime end)
        {
            var appointmentsGroup = Appointments.GroupBy(x => x.StartDateTime.Date).ToArray();

            var list = new List<AgendaDayModel>();

            for (var i = start; i <= end; i = i.AddDays(1))
            {
                var appointmentGroup = appointmentsGroup.FirstOrDefault(x => x.Key == i);

                var appointments = appointmentGroup ?? Enumerable.Empty<Appointment>();

                var notes = _notes?.Where(x => x.Date >= i && x.Date < i.AddDays(1)).ToList() ?? [];

                list.Add(new AgendaDayModel(i, appointments, _date == i, UserId)
                {
                    Notes = notes
                });
            }

            AppointmentsInfo = list;
        }

        /// <summary>
        /// Clamps the window to the office limitation period. When a bound is null, the lifted
        /// comparison is false and that side is not clamped. If clamping leaves no range, an empty
        /// list is published. Series slots are merged into the fetched list before Appointments is
        /// set, so a single change is raised.
        /// </summary>
        private async Task SetAppointments(DateTime start, DateTime end, string userId)
        {
            var limitationPeriod = await MobileUnity.Resolve<OfficeRepository>().Get(false);

            var appointmentFrom = start;

            var appointmentTo = end;

            if (limitationPeriod is not null)
            {
                if (appointmentFrom < limitationPeriod.LimitationStart)
                {
                    appointmentFrom = limitationPeriod.LimitationStart.Value;
                }

                if (appointmentTo > limitationPeriod.LimitationEnd)
                {
                    appointmentTo = limitationPeriod.LimitationEnd.Value;
                }
            }

            if (appointmentFrom > appointmentTo)
            {
                Appointments = [];
                return;
            }

            var appointments = await _appointmentRepository.All(appointmentFrom, appointmentTo, userId, false);

            SetSerieInfo(appointmentFrom, appointmentTo, appointments, userId);

            Appointments = appointments;
        }

        /// <summary>
        /// Only in series mode, it reapplies series slots that fall in the range and belong to the
        /// loaded physician. New slots are added back. Existing ones get their series end and
        /// selection again only while still Available; a slot taken in the meantime stays
        /// unchanged.
        /// </summary>
        private void SetSerieInfo(DateTime appointmentFrom, DateTime appointmentTo, List<Appointment> appointments, string physicianId)
        {
            if (SerieInfo is null || IsAppointmentSerie is false)
            {
                return;
            }

            // When appointmentTo is a midnight, adding a day lets slots that start during that
            // last day pass the range check.
            var dayAfterAppointmentTo = appointmentTo.AddDays(1);

            foreach (var infoAppointment in SerieInfo.Appointments)
            {
                if (infoAppointment.StartDateTime < appointmentFrom || infoAppointment.StartDateTime > dayAfterAppointmentTo || infoAppointment.PhysicianId != physicianId)
                {
                    continue;
                }

                if (infoAppointment.IsNewSerie)
                {
                    appointments.Add(infoAppointment);
                }
                else
                {
                    var appointment = appointments.FirstOrDefault(x => x.Id == infoAppointment.Id);

                    if (appointment is null || appointment.Status != AppointmentStatus.Available)
                    {
                        continue;
                    }

                    appointment.EndDateTime = infoAppointment.NewEndForSerie;
                    appointment.OldEndForSerie = infoAppointment.OldEndForSerie;
                    appointment.NewEndForSerie = infoAppointment.NewEndForSerie;
                    appointment.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Sets NbDays from the setting for the current orientation and returns the start, giving
        /// the inclusive end through the out parameter. Below 5 days the window starts on the date:
        /// 3 days from a Wednesday covers Wednesday to Friday. From 5 days up it starts at
        /// StartOfWeek(DayOfWeek.Monday), so with a Monday start, 5 days span Monday to Friday.
        /// </summary>
        private DateTime EndCalendarDate(DateTime date, out DateTime end)
        {
            date = date.Date;
            var userSettings = UserSettings.Current;
            NbDays = _isLandScape ? userSettings.AgendaDayCountLandscape : userSettings.AgendaDayCountPortrait;

            if (NbDays < 5)
            {
                end = date.AddDays(NbDays - 1);
                return date;
            }

            var start = date.StartOfWeek(DayOfWeek.Monday);

            end = start.AddDays(NbDays - 1);

            return start;
        }

        /// <summary>
        /// A call made while another is running returns at once because of _isRefreshing. The
        /// repositories are pulled in parallel. Then the CurrentDate window is reloaded with force
        /// set, and the counts of the whole date strip are recomputed. A pull refresh leaves
        /// IsRefreshing alone and passes true to the prescriber and prescription refreshes.
        /// </summary>
        private async Task RefreshAppointments(bool fromPullToRefresh)
        {
            if (_isRefreshing)
            {
                return;
            }

            _isRefreshing = true;

            await _refreshSemaphore.WaitAsync();

            try
            {
                if (fromPullToRefresh is false)
                {
                    IsRefreshing = true;
                }

                ShowProgressBar(true);

                await Task.WhenAll(
                    _appointmentRepository.Refresh(),
                    _noteRepository.Refresh(),
                    _prescriberRepository.Refresh(fromPullToRefresh),
                    _prescriptionRepository.Refresh(fromPullToRefresh));

                await SetAppointments(CurrentDate, true);

                await RefreshDatesStats();
            }
            finally
            {
                ShowProgressBar(false);

                if (fromPullToRefresh is false)
                {
                    IsRefreshing = false;
                }

                _isRefreshing = false;

                _refreshSemaphore.Release();
            }
        }

        private void ResetCache()
        {
        }

        /// <summary>
        /// Recomputes the counts of every loaded date with a single query. The range runs from the
        /// earliest to the latest date in Dates, or ±DatesSpan around CurrentDate when Dates is
        /// empty, and widens to _minStart and _maxEnd when these reach further. Existing entries
        /// are updated, matched results are flagged with IsProcessed, and results that match no
        /// entry are appended as new dates.
        /// </summary>
        public async Task RefreshDatesStats()
        {
            var minDate = Dates.Any() ? Dates.Min(x => x.DateTime).Date : CurrentDate.AddDays(-DatesSpan);
            var maxDate = Dates.Any() ? Dates.Max(x => x.DateTime).Date : CurrentDate.AddDays(DatesSpan);

            if (minDate > _minStart && _minStart != default)
            {
                minDate = _minStart;
            }

            if (maxDate < _maxEnd)
            {
                maxDate = _maxEnd;
            }

            var result = (await _appointmentRepository.Statistics(minDate, maxDate, _agendaNavigationBarStats, UserId)).ToList();

            // Iterates over a copy, so appends made on the main thread cannot change the sequence
            // being walked.
            foreach (var dateInfo in Dates.ToList())
            {
                var stat = result.FirstOrDefault(x => x.Date == dateInfo.DateTime);
                
                if (stat is not null)
                {
                    var appointmentStat = stat.Stat;
                    dateInfo.Stats = appointmentStat;
                    stat.IsProcessed = true;
                }
                else
                {
                    // A date with no result is reset to 0, so a count from the previous status or
                    // data does not stay on it.
                    dateInfo.Stats = 0;
                }

                // Every entry is stamped with the current status, so the strip shows which status
                // the counts belong to.
                dateInfo.AppointmentStatus = _agendaNavigationBarStats;
            }
            
            var dates = result.Where(x => x.IsProcessed is false)
                .Select(x => new DateInfo(x.Date, true)
                {
                    Stats = x.Stat,
                    AppointmentStatus = _agendaNavigationBarStats
                }).ToList();

            if (dates.Any())
            {
                App.InvokeOnMainThread(() => Dates.AddRange(dates));
            }
        }
    }
}
