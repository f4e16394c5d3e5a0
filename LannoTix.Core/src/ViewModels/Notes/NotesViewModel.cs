/*
 * Drives a notes page for either one patient (a positive id) or the current user's own notes.
 * Initialize must run first, because it sets the patient id that picks which cache query runs.
 * Data is read from the local repositories at once, then a remote refresh runs off the main thread
 * and reloads the cache if either repository refresh succeeds. Each reload builds a new item list,
 * and SetNotes carries the expand state from the old items to the new ones.
 */
using System.Windows.Input;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using Mobile.Core.ViewModels;
using LannoTix.Core.Extensions;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Ui;
using LannoTix.Core.Models.Table;
using OfficePhysician = LannoTix.Core.Models.Api.OfficePhysician;

namespace LannoTix.Core.ViewModels.Notes;

public class NotesViewModel : PageViewModelBase
{
    /// <summary>
    /// Resolved from the container when the view model is constructed.
    /// </summary>
    private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
    private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
    private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
    /// <summary>
    /// Initial count 1, so RefreshAsync calls run one at a time; a second call waits rather than
    /// being dropped.
    /// </summary>
    private readonly SemaphoreSlim _refreshSemaphore = new(1);
    
    private IList<NoteItemViewModel> _notes;
    private string _title;
    private NoteFilter _noteFilter;
    private bool _isMine;
    private int _patientId;
    private MotiveItemsViewModel _motives = new ();
    private MotiveItemsViewModel _objectives = new ();

    public IList<NoteItemViewModel> Notes
    {
        get { return _notes; }
        set { SetProperty(ref _notes, value); }
    }

    public string Title
    {
        get { return _title; }
        set { SetProperty(ref _title, value, StringComparison.Ordinal); }
    }

    /// <summary>
    /// Each read of this property creates a new Command.
    /// </summary>
    public ICommand RefreshCommand => new Command(async () => await Refresh());

    public bool IsMine
	{
		get { return _isMine; }
		set { SetProperty(ref _isMine, value); }
	}

	public MotiveItemsViewModel Motives
	{
		get { return _motives; }
		set { SetProperty(ref _motives, value); }
	}

	public MotiveItemsViewModel Objectives
	{
		get { return _objectives; }
		set { SetProperty(ref _objectives, value); }
	}

    /// <summary>
    /// Reloads only the own-notes cache query, whatever _patientId holds, and makes no network
    /// call.
    /// </summary>
    public async Task FilterNotes(NoteFilter filter)
    {
        _noteFilter = filter;
        
        await GetDataFromCacheForMe();
    }

    /// <summary>
    /// Zero or a negative id selects own-notes mode and sets IsMine. The cache is read before
    /// Refresh so the list fills before the network round trip.
    /// </summary>
    public async Task Initialize(int patientId)
    {
        _patientId = patientId;
        
        if (patientId > 0)
        {
            var patient = await MobileUnity.Resolve<PatientRepository>()
                .OnePatient(patientId);

            Title = $"Notes avec {patient.FullName}";
        }
        else
        {
            IsMine = true;
            Title = "Mes notes";
        }

        await GetDataFromCache();
        await Refresh();
    }

    /// <summary>
    /// IsAppointment tells the service which kind of item the id belongs to. The success message
    /// depends on IsSuccess, but the refresh runs either way.
    /// </summary>
    public async Task Delete(NoteItemViewModel note)
    {
        var restService = MobileUnity.Resolve<INoteWebService>();
        await restService.Delete(note.Id, note.IsAppointment);
        if (restService.IsSuccess)
        {
            MessageBox.SetMessage(MessageType.Success, "La note a bien été supprimée", false);
        }

        await Refresh();
    }

    private async Task GetDataFromCache()
    {
        if (_patientId > 0)
        {
            await GetDataFromCacheForPatient();
        }
        else
        {
            await GetDataFromCacheForMe();
        }
    }

    /// <summary>
    /// Maps the filter to a repository query, and any unlisted value falls back to AllForMe. Items
    /// are ordered newest first.
    /// </summary>
    private async Task GetDataFromCacheForMe()
    {
        var notes = _noteFilter switch
        {
            NoteFilter.Today => await _noteRepository.TodayOnHome(),
            NoteFilter.Mine => await _noteRepository.AllForMe(),
            NoteFilter.Patients => await _noteRepository.AllForPatients(),
            _ => await _noteRepository.AllForMe()
        };
        var allNotes = notes
            .Select(x => new NoteItemViewModel(x))
            .OrderByDescending(x => x.Date)
            .ToList();

        // Patients' names :
        if (_noteFilter != NoteFilter.Mine)
        {
            var patients = await _patientRepository
                .All();
            // ToDictionary throws if two cached patients share an Id.
            var dico = patients.ToDictionary(x => x.Id);
            allNotes.ForEach(x =>
            {
                // For example, a note with PatientId 12 that is not in the cache keeps PatientName
                // null.
                if (!x.PatientId.HasValue || !dico.TryGetValue(x.PatientId.Value, out var patient))
                {
                    return;
                }

                x.PatientName = $"{patient.LastName} {patient.FirstName}";
            });
        }

        SetNotes(allNotes);
    }

    /// <summary>
    /// Merges the patient's appointments and notes into one list ordered by Date, newest first. It
    /// also rebuilds the motive and goal lists.
    /// </summary>
    private async Task GetDataFromCacheForPatient()
    {
        var appointments = await _appointmentRepository
            .AllNotesForPatient(_patientId);
        
        // Drops appointments with a null or empty Description. No ordering happens here; the order
        // is applied after the merge.
        var orderedAppointments = appointments.Where(x => !string.IsNullOrEmpty(x.Description));

        var notes = await _noteRepository.AllForPatient(_patientId);

        var noteItems = orderedAppointments.Select(x => new NoteItemViewModel(x)).Concat(notes.Select(x => new NoteItemViewModel(x)))
            .OrderByDescending(x => x.Date)
            .ToList();

        var offices = UserSettings.Current.OfficePhysicians.Physicians;

        // When office sync is off, physician initials and colour are not set. An unmatched
        // PhysicianId leaves them null as well.
        if (UserSettings.Current.SyncOffice)
        {
            noteItems.ForEach(x =>
            {
                var physician = offices.FirstOrDefault(y => y.Id == x.PhysicianId);

                if (physician == null)
                {
                    return;
                }

                x.PhysicianColor = physician.PhysicianColor;
                x.PhysicianInitials = physician.Name.ToInitials();
            });
        }

        // Each relation with a non-empty Motive gives one Motives entry, and each with a non-empty
        // Goal gives one Objectives entry. The physician is null when no office physician matches.
        var relations = await _patientRepository
            .AllRelations(_patientId);

        Motives = new MotiveItemsViewModel("Motifs")
        {
            Items = relations
                .Where(x => !string.IsNullOrEmpty(x.Motive))
                .Select(x =>
                {
                    var physician = offices.FirstOrDefault(y => y.Id == x.PhysicianId);

                    return new MotiveItem(x.Motive, physician);
                })
                .ToList()
        };

        Objectives = new MotiveItemsViewModel("Objectifs")
        {
            Items = relations
                .Where(x => !string.IsNullOrEmpty(x.Goal))
                .Select(x =>
                {
                    var physician = offices.FirstOrDefault(y => y.Id == x.PhysicianId);

                    return new MotiveItem(x.Goal, physician);
                })
                .ToList()
        };

        SetNotes(noteItems);
    }

    /// <summary>
    /// Old and new items are matched on Id and IsAppointment. An expanded note 5 keeps new note 5
    /// expanded but not appointment 5. The list is then replaced as a whole.
    /// </summary>
    private void SetNotes(List<NoteItemViewModel> noteItems)
    {
        if (Notes?.Any() == true)
        {
            foreach (var actualNote in Notes)
            {
                var expandingNote = noteItems.FirstOrDefault(x => x.Id == actualNote.Id && x.IsAppointment == actualNote.IsAppointment);

                if (expandingNote != null)
                {
                    expandingNote.IsExpanded = actualNote.IsExpanded;
                }
            }
        }

        Notes = noteItems;
    }

    private async Task Refresh()
    {
        // Switch to thread pool thread to avoid calls from the main thread
        // (which would be blocked until their completion)
        await Task.Run(RefreshAsync);
    }

    private async Task RefreshAsync()
    {
        await _refreshSemaphore.WaitAsync();

        try
        {
            // Offline, it returns before the progress bar is shown. The finally block still hides
            // it and releases the semaphore.
            if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
            {
                return;
            }

            ShowProgressBar(true);
            IsRefreshing = true;

            var tasks = new[]
            {
                _appointmentRepository.Refresh(),
                _noteRepository.Refresh()
            };

            // If either refresh throws, WhenAll rethrows, the cache is not reloaded and the
            // finally block still runs.
            await Task.WhenAll(tasks);

            // Both tasks have completed, so Result does not block. One success is enough; for
            // example, a failed note refresh plus a successful appointment refresh still reloads.
            if (tasks.Any(x => x.Result.IsSuccess))
            {
                await GetDataFromCache();
            }

            await Task.Delay(100);
        }
        finally
        {
            ShowProgressBar(false);
            IsRefreshing = false;
            _refreshSemaphore.Release();
        }
    }
}
