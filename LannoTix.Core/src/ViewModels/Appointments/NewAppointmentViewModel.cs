/*
 * Backs a screen for booking a new appointment for a patient. It loads the patient, the motives
 * and the bookable assets, then fetches the next available slots from the appointment repository.
 * Those slots are grouped by day, filtered to an hour range the user picks with a lower/upper
 * slider. The user either selects existing slots, whose ids go into NewRdvModel.Slots, or defines
 * a new slot time, and SendAsync posts NewRdvModel through the appointment web service.
 * _appointments stays null until RefreshAppointmentsAction runs (through Initialize or Refresh),
 * and the selection and grouping methods enumerate it without a null check. Groups are rebuilt off
 * the UI thread under a lock, and changes to the bound collection are marshalled to the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Repositories;
using LannoTix.Core.Views;

namespace LannoTix.Core.ViewModels.Appointments;

public class NewAppointmentViewModel : PageViewModelBase, IHaveRefreshCommand
{
    private LannoTix.Core.Models.Db.Patient _patient;
    private SuccessModel<LannoTix.Core.Models.Db.PatientSummary> _apiResult;
    private NewRdvModel _newRdvModel;
    private IEnumerable<AppointmentGroup> _selectedAppointments;
    private ObservableRangeCollection<AppointmentGroup> _appointmentGroups;
    private readonly AppointmentRepository _appointmentRepository = Mobile.Core.Helpers.MobileUnity.Resolve<AppointmentRepository>();
    private readonly PatientRepository _patientRepository = Mobile.Core.Helpers.MobileUnity.Resolve<PatientRepository>();
    /// <summary>
    /// Serializes GenerateAppointmentGroups so two rebuilds never mark, reset and refill the same
    /// bound groups at the same time.
    /// </summary>
    private readonly object _lockGeneration = new();
    private IEnumerable<LannoTix.Core.Models.Db.Appointment> _appointments;
    /// <summary>
    /// Counts GenerateAppointmentGroups calls that are running or waiting on the lock; once two are
    /// pending, further calls return immediately instead of queueing.
    /// </summary>
    private volatile int _waitingNb;
    private TimeSpan _newSlotTime;
    private bool _hasSlots;
    private List<ColorLabelViewModel> _motives;
    private List<ColorLabelViewModel> _assets;
    /// <summary>
    /// Slider values are whole hours of the day; Minimum/Maximum bound the slider, while
    /// Lower/Upper filter which slots are grouped.
    /// </summary>
    private float _lowerValue;
    private float _upperValue;
    private float _maximumValue;
    private float _minimumValue;


    public bool HasSlots
    {
        get => _hasSlots;
        set
        {
            if (_hasSlots == value)
            {
                return;
            }

            _hasSlots = value;
            RaisePropertyChanged("HasSlots");
        }
    }
    public List<ColorLabelViewModel> Motives
    {
        get => _motives;
        set
        {
            if (Equals(_motives, value)) return;
            _motives = value;
            RaisePropertyChanged("Motives");
        }
    }

    public List<ColorLabelViewModel> Assets
    {
        get => _assets;
        set
        {
            if (Equals(_assets, value)) return;
            _assets = value;
            RaisePropertyChanged("Assets");
        }
    }

    public SuccessModel<PatientSummary> ApiResult
    {
        get => _apiResult;
        set
        {
            if (Equals(_apiResult, value)) return;
            _apiResult = value;
            RaisePropertyChanged("ApiResult");
        }
    }

    public NewRdvModel NewRdvModel
    {
        get => _newRdvModel;
        set
        {
            if (Equals(_newRdvModel, value)) return;
            _newRdvModel = value;
            RaisePropertyChanged("NewRdvModel");
        }
    }

    public LannoTix.Core.Models.Db.Patient Patient
    {
        get => _patient;
        set
        {
            if (Equals(value, _patient)) return;
            _patient = value;
            RaisePropertyChanged(nameof(PatientName));
            RaisePropertyChanged(nameof(Patient));
            // Keeps the request model's patient in step; this relies on the constructor having
            // created NewRdvModel before Patient is assigned.
            NewRdvModel.Patient = value;
        }
    }

    /// <summary>
    /// With no patient this yields a single space rather than null.
    /// </summary>
    public string PatientName => $"{Patient?.LastName} {Patient?.FirstName}";

    public IEnumerable<AppointmentGroup> SelectedAppointments
    {
        get => _selectedAppointments;
        set
        {
            if (Equals(_selectedAppointments, value)) return;
            _selectedAppointments = value;
            RaisePropertyChanged("SelectedAppointments");
        }
    }

    public ObservableRangeCollection<AppointmentGroup> AppointmentGroups
    {
        get => _appointmentGroups;
        set
        {
            if (Equals(_appointmentGroups, value)) return;
            _appointmentGroups = value;
            RaisePropertyChanged("AppointmentGroups");
        }
    }

    public float LowerValue
    {
        get => _lowerValue;
        set
        {
            if (_lowerValue == value) return;
            _lowerValue = value;
            RaisePropertyChanged("LowerValue");
        }
    }

    public float UpperValue
    {
        get => _upperValue;
        set
        {
            if (_upperValue == value) return;
            _upperValue = value;
            RaisePropertyChanged("UpperValue");
        }
    }

    public float MaximumValue
    {
        get => _maximumValue;
        set
        {
            if (_maximumValue == value) return;
            _maximumValue = value;
            RaisePropertyChanged("MaximumValue");
        }
    }

    public float MinimumValue
    {
        get => _minimumValue;
        set
        {
            if (_minimumValue == value) return;
            _minimumValue = value;
            RaisePropertyChanged("MinimumValue");
        }
    }

    public NewAppointmentViewModel()
    {
        AppointmentGroups = new ObservableRangeCollection<AppointmentGroup>();
        NewRdvModel = new NewRdvModel();
    }

    public void ClearSelectedAppointments()
    {
        // Resets both ways of choosing a time, existing slots and a new slot, so the request
        // carries neither.
        foreach (var appointment in _appointments.Where(x => x.IsSelected))
        {
            appointment.IsSelected = false;
        }

        SelectedAppointments = null;
        NewRdvModel.NewSlot = false;
        NewRdvModel.Slots = null;
    }

    public TimeSpan NewSlotTime
    {
        get => _newSlotTime;
        set
        {
            if (TimeSpan.Equals(_newSlotTime, value))
                return;
            _newSlotTime = value;
            RaisePropertyChanged("NewSlotTime");
        }
    }

    public async Task Initialize(int patientId)
    {
        WorkInProgress = true;

        try
        {
            IsBusy = true;
            // A patientId of 0 skips the lookup and keeps the current Patient; if the lookup finds
            // nothing the method returns before motives, assets and slots are loaded, though
            // finally still clears the busy flags.
            if (patientId != 0)
            {
                var t = await _patientRepository.One(patientId);
                if (t == null) return;
                Patient = t.Patient;
            }

            await RefreshMotives();

            Assets = await AppointmentHelper.GetAllAssetsBooking(true);

            // init is true here so the slider handles are placed on the fetched range as well as
            // its bounds.
            await Task.Run(async () => { await RefreshAppointmentsAction(true); });
        }
        finally
        {
            WorkInProgress = false;

            IsBusy = false;
        }
    }

    public async Task Refresh()
    {
        WorkInProgress = true;

        try
        {
            // On failure the message is shown and the current slots stay as they are; init is
            // false so the user's slider positions are kept.
            await Task.Run(async () =>
            {
                var t = await _appointmentRepository.Refresh();
                if (t.IsSuccess)
                    await RefreshAppointmentsAction(false);
                else
                    MessageBox.SetMessage(t);
            });
        }
        finally
        {
            WorkInProgress = false;
        }
    }

    private async Task RefreshMotives()
    {
        var a = await Mobile.Core.Helpers.MobileUnity.Resolve<MotiveRepository>().Refresh(true);
        // Null motives are dropped and the rest are sorted by their display text.
        Motives = a
            .Where<LannoTix.Core.Models.Db.Motive>(x => x is not null)
            .Select<Motive, ColorLabelViewModel>(x => new ColorLabelViewModel(x))
            .OrderBy(x => x.Text)
            .ToList();
    }

    private async Task RefreshAppointmentsAction(bool init)
    {
        var t = await _appointmentRepository.NextAvailable();
        // Carries the user's selection across a reload by matching Ids from the old list onto the
        // new one, so chosen slots stay chosen after a refresh.
        if (_appointments is not null && _appointments.Any())
        {
            // Enumerated by the loop below, before _appointments is reassigned, so it still reads
            // the old list.
            var selectedIds = _appointments.Where(x => x.IsSelected).Select(x => x.Id);
            var matching = t.Where(x => selectedIds.Contains(x.Id));
            foreach (var element in matching)
            {
                element.IsSelected = true;
            }
        }

        _appointments = t;

        int maxi;
        int min;
        if (t != null && t.Any())
        {
            // The range is widened by one hour on each side of the slots; slots at 9:xx and 17:xx
            // give min 8 and max 18, and on init Lower becomes 9 and Upper 18, so the filter hour
            // >= 9 and hour < 18 keeps both. With no slots the range falls back to 6 to 22.
            maxi = _appointments.Max(x => x.StartDateTime.Hour) + 1;
            min = _appointments.Min(x => x.StartDateTime.Hour) - 1;
            HasSlots = true;
        }
        else
        {
            maxi = 22;
            min = 6;
            HasSlots = false;
        }

        // Slider properties are bound to the UI, so they are set on the main thread; on a plain
        // refresh only the bounds move and the handles stay put.
        App.InvokeOnMainThread(() =>
        {
            MaximumValue = maxi;
            MinimumValue = min;
            if (!init) return;
            LowerValue = min + 1;
            UpperValue = maxi;
        });

        GenerateAppointmentGroups();
    }

    public void GenerateAppointmentGroups()
    {
        // Rather than rebuilding from scratch, existing groups are reused per date: all are first
        // flagged ShouldRemove, each date that still has a matching slot clears its group's flag,
        // and the groups still flagged are removed afterwards.
        if (_waitingNb > 1)
        {
            return;
        }

        _waitingNb++;

        lock (_lockGeneration)
        {
            //Refresh Appointments
            DateTime? lastDate = default;
            foreach (var i in AppointmentGroups)
            {
                i.ShouldRemove = true;
            }

            AppointmentGroup currentGroup = null;
            List<AppointmentGroup> groupsToAdd = new();

            // A slot passes if its hour is in [LowerValue, UpperValue) or it is selected, so
            // selected slots stay visible outside the range. A new group starts whenever the date
            // changes, which relies on _appointments being ordered by date.
            foreach (var i in _appointments.Where(x =>
                         x.StartDateTime.Hour >= (int)LowerValue && x.StartDateTime.Hour < (int)UpperValue || x.IsSelected))
            {
                var date = i.StartDateTime.Date;
                if (!lastDate.HasValue || date != lastDate.Value)
                {
                    currentGroup = UpdateOrCreateCurrentGroup(currentGroup, date, groupsToAdd);
                    lastDate = date;
                }

                currentGroup.Count++;
                currentGroup.Appointments.Add(i);
            }

            // The last group never reaches UpdateOrCreateCurrentGroup with a following date, so
            // its description is set here.
            currentGroup?.SetDescription();


            //Remove appointment which are contains is Group which does not match with time frame selected
            var toRemove = AppointmentGroups.Where(x => x.ShouldRemove).ToList();

            //refresh the UI
            App.InvokeOnMainThread(() => { RefreshAppointmentGroups(groupsToAdd, toRemove); });

            _waitingNb--;
        }
    }

    /// <summary>
    /// Finishes the previous group's description, then looks for a bound group with this date and
    /// resets it before refilling. Only when none exists is a new group created, and that group
    /// goes into groupsToAdd rather than into the bound collection, which is changed later on the
    /// main thread.
    /// </summary>
    private AppointmentGroup UpdateOrCreateCurrentGroup(AppointmentGroup currentGroup, DateTime appointmentDate,
        ICollection<AppointmentGroup> groupsToAdd)
    {
        currentGroup?.SetDescription();

        currentGroup = AppointmentGroups.FirstOrDefault(x => x.Date == appointmentDate);
        if (currentGroup == null)
        {
            //Group not already exists
            currentGroup = new AppointmentGroup
            {
                Date = appointmentDate
            };
            groupsToAdd.Add(currentGroup);
        }
        else
        {
            currentGroup.Reset();
        }

        currentGroup.ShouldRemove = false;
        return currentGroup;
    }

    public async Task<bool> Send()
    {
        // Runs SendAsync on the thread pool so the caller's thread is not held during the
        // connectivity check and web call.
        return await Task.Run(SendAsync);
    }

    /// <summary>
    /// Returns false when offline or when the web service reports failure, with a message shown in
    /// both cases. Success is read from restService.IsSuccess rather than from ApiResult, and the
    /// follow-up repository refresh is awaited but its result is not checked.
    /// </summary>
    public async Task<bool> SendAsync()
    {
        WorkInProgress = true;

        try
        {
            var connectivityService = Mobile.Core.Helpers.MobileUnity
                .Resolve<IConnectivityService>();
            if (!connectivityService.IsConnected)
            {
                MessageBox.SetMessage(MessageType.Error, "Connectez vous à internet", false);
                return false;
            }

            MessageBox.Reset();
            await Task.Delay(100);

            // Patient is copied again so the request reflects the current patient even if
            // NewRdvModel was replaced after Patient was set.
            NewRdvModel.Patient = Patient;

            var restService = Mobile.Core.Helpers.MobileUnity
                .Resolve<IAppointmentWebService>();

            ApiResult = await restService.New(NewRdvModel);

            if (!restService.IsSuccess)
            {
                MessageBox.SetMessage(restService);
                return false;
            }

            await _appointmentRepository.Refresh();

            return true;
        }
        finally
        {
            WorkInProgress = false;
        }
    }

    /// <summary>
    /// After the flags are cleared, UpdateSelectedSlots produces an empty group list and an empty
    /// Slots array; Slots is then set to null.
    /// </summary>
    public void UnSelectSlots()
    {
        foreach (var i in _appointments.Where(x => x.IsSelected))
        {
            i.IsSelected = false;
        }

        UpdateSelectedSlots();

        NewRdvModel.Slots = null;
    }

    /// <summary>
    /// Builds fresh groups from the selected slots only, without touching the bound
    /// AppointmentGroups, and switches the request to existing-slot mode. For example, selected ids
    /// 12 and 15 give Slots ["12", "15"]. The selected query is lazy and is enumerated twice, once
    /// for grouping and once for the ids.
    /// </summary>
    public void UpdateSelectedSlots()
    {
        DateTime? lastDate = default;
        AppointmentGroup currentGroup = null;
        List<AppointmentGroup> appointmentGroups = new();

        var selectedAppointments = _appointments.Where(x => x.IsSelected);

        foreach (var i in selectedAppointments)
        {
            var date = i.StartDateTime.Date;
            if (!lastDate.HasValue || date != lastDate.Value)
            {
                if (currentGroup != null)
                {
                    currentGroup.SetDescription();
                    currentGroup.UpdateUi();
                }

                currentGroup = new AppointmentGroup
                {
                    Date = date
                };
                appointmentGroups.Add(currentGroup);
                lastDate = date;
            }

            currentGroup.Count++;
            currentGroup.Appointments.Add(i);
        }

        if (currentGroup != null)
        {
            currentGroup.SetDescription();
            currentGroup.UpdateUi();
        }

        SelectedAppointments = appointmentGroups;

        NewRdvModel.Slots = selectedAppointments.Select(x => x.Id.ToString()).ToArray();
        NewRdvModel.NewSlot = false;
    }

    /// <summary>
    /// Switches the request to new-slot mode and formats the time as two-digit hours and minutes,
    /// so 9:05 becomes "09:05". A single synthetic selected appointment at Date plus NewSlotTime
    /// gives the UI a group to show as the selection.
    /// </summary>
    public void UpdateNewSlot()
    {
        NewRdvModel.NewSlot = true;
        NewRdvModel.Slots = null;
        NewRdvModel.StartHour = NewSlotTime.ToString(@"hh':'mm");

        var appointmentGroup = new AppointmentGroup
        {
            Date = NewRdvModel.Date
        };
        appointmentGroup.Appointments.Add(new LannoTix.Core.Models.Db.Appointment()
        {
            StartDateTime = NewRdvModel.Date.Add(NewSlotTime),
            IsSelected = true
        });
        appointmentGroup.SetDescription();

        SelectedAppointments = [appointmentGroup];
    }

    private void RefreshAppointmentGroups(IEnumerable<AppointmentGroup> toAddList, IEnumerable<AppointmentGroup> toRemoveList)
    {
        // New groups are inserted before the stale ones are removed, so stale groups can still
        // serve as ordering anchors in InsertCurrentGroup.
        foreach (var item in toAddList)
        {
            InsertCurrentGroup(item);
            item.UpdateUi();
        }

        AppointmentGroups.RemoveRange(toRemoveList);
    }

    private void InsertCurrentGroup(AppointmentGroup currentGroup)
    {
        // Keeps AppointmentGroups in ascending date order by inserting after the last group dated
        // on or before the new one. With groups for Monday and Wednesday, a Tuesday group anchors
        // on Monday at index 0 and goes in at index 1; with no earlier group it goes first.
        var groupToAdd = AppointmentGroups.LastOrDefault(x => x.Date <= currentGroup.Date);
        if (groupToAdd == null)
        {
            //if we found no previous group, add it to beginning
            AppointmentGroups.Insert(0, currentGroup);
        }
        else
        {
            var index = AppointmentGroups.IndexOf(groupToAdd);
            switch (index)
            {
                case -1:
                    AppointmentGroups.Add(currentGroup);
                    break;
                default:
                    AppointmentGroups.Insert(index + 1, currentGroup);
                    break;
            }
        }
    }
}
