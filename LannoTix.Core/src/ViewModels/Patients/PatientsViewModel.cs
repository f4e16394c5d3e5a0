/*
 * Keeps the patient list and the patient queue for a page, loading data from PatientRepository and
 * publishing it through change-notifying properties. Initialize shows local data first, then
 * refreshes from the server when connected and re-reads the local store. Results are assigned on
 * the main thread. Filter narrows the in-memory _allPatients by name, or by phone number when the
 * text looks like one, filling phone numbers lazily once per loaded set. Queue order follows
 * SelectedQueueFilter, which is saved to user settings, and UpdateQueue reapplies it.
 */
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using SkiaSharp;
using SQLite;
using System.Windows.Input;

namespace LannoTix.Core.ViewModels.Patients;

public class PatientsViewModel : PageViewModelBase, IHaveRefreshCommand
{
    /// <summary>
    /// Lets only one refresh run at a time. A caller that passes the IsRefreshing check before the
    /// flag is set waits here and runs after the current refresh.
    /// </summary>
    private readonly SemaphoreSlim _refreshSemaphore = new(1);
    private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
    private readonly ParametersRepository _parametersRepository = MobileUnity.Resolve<ParametersRepository>();
    /// <summary>
    /// Stops concurrent Filter calls from filling phone numbers at the same time.
    /// </summary>
    private readonly SemaphoreSlim _phoneFillingLock = new(1);
    /// <summary>
    /// The full, unfiltered set that Filter reads from. Each reload replaces it and clears
    /// _isPhoneNumbersFilled.
    /// </summary>
    private IEnumerable<Patient>? _allPatients;
    private IEnumerable<PhysicianPatientRelation>? _allRelations;
    public PatientsViewModel()
    {
        Patients = new List<Patient>();
        QueueFilters = new List<PickerItem<QueueFilter>>
        {
            new(QueueFilter.Creation, "Date d'inscription"),
            new(QueueFilter.CreationAsc, "Date d'inscription croissant"),
            new(QueueFilter.Alpha, "Alphabétique"),
            new(QueueFilter.AlphaDesc, "Alphabétique décroissant"),
            new(QueueFilter.Confirmation, "Date de confirmation"),
            new(QueueFilter.ConfirmationdAsc, "Date de confirmation croissant"),
        };

        // Restores the saved sort. If the saved key is not among QueueFilters, it falls back to
        // the first entry (Creation). The setter saves the settings again.
        QueueFilter lastQueueFilter = UserSettings.Current.LastQueueFilter;
        SelectedQueueFilter = QueueFilters.FirstOrDefault(x => x.Key == lastQueueFilter)
             ?? QueueFilters.First();
    }

    public async Task Initialize()
    {
        // Local data comes first so the page has content even if RefreshAsync exits early while
        // offline.
        await GetCachedData();
        await RefreshAsync();
    }

    /// <summary>
    /// Get cached patient data if any
    /// </summary>
    private async Task GetCachedData()
    {
        _allPatients = await GetPatients();
        // The freshly loaded patient objects have no search phone numbers yet.
        _isPhoneNumbersFilled = false;

        var tasks = await _patientRepository.GetQueueList();
        var queues = tasks;
        queues = SetQueueOrder(queues);

        // Run on main thread to avoid access exception
        App.InvokeOnMainThread(() =>
        {
            Patients = _allPatients;
            QueueList = queues;
        });
    }

    public async Task Refresh()
    {
        // Runs the refresh off the calling thread, which is why results are assigned through
        // App.InvokeOnMainThread.
        await Task.Run(RefreshAsync);
    }

    private string? textFilter;
    public string? TextFilter
    {
        get => textFilter;
        set
        {
            // Ordinal comparison avoids raising PropertyChanged when the same text is set again.
            if(string.Equals(textFilter, value, StringComparison.Ordinal))
                return;

            textFilter = value;
            RaisePropertyChanged(nameof(TextFilter));
        }
    }

    /// <summary>
    /// Filters local data by identity
    /// </summary>
    public async Task Filter()
    {
        if (string.IsNullOrEmpty(TextFilter))
        {
            Patients = _allPatients ?? [];
            return;
        }

        // Removes spaces and hyphens and uppercases the text, so "jean-paul dupont" becomes
        // "JEANPAULDUPONT" before matching.
        var textFilter = TextFilter.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
        if (textFilter.IsPhoneNumber())
        {
            // Phone numbers are loaded only the first time a phone-like search is made on the
            // current patient set.
            await FillPhoneNumbers();
            textFilter = textFilter.ToPhone();
            // Patients with no phone list are excluded because of the ?? false.
            Patients =  _allPatients?.Where(x => x.PhoneNumbers?.Any(y => y.Phone.Contains(textFilter)) ?? false) ?? [];
        }
        else
        {
            Patients = _allPatients?.Where(x => x.FullNameSearch?.Contains(textFilter)  ?? false ) ?? [];
        }
    }

    private bool _isPhoneNumbersFilled;

    /// <summary>
    /// Auto refresh data from server then reload local data
    /// Need le be called from tasks
    /// </summary>
    private async Task RefreshAsync()
    {
        if (IsRefreshing)
            return;

        await _refreshSemaphore.WaitAsync();

        try
        {
            // Returning inside try still runs finally, so the progress bar is hidden and the
            // semaphore released when offline.
            if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
                return;

            IsRefreshing = true;
            ShowProgressBar(true);
            // The three tasks run concurrently. The 200 ms delay keeps the progress bar visible
            // for at least that long.
            await Task.WhenAll(RefreshAllPatients(), _parametersRepository.Refresh(), Task.Delay(200));
        }
        finally
        {
            ShowProgressBar(false);
            IsRefreshing = false;
            _refreshSemaphore.Release();
        }
    }


    private async Task RefreshAllPatients()
    {
        var result = await _patientRepository.Refresh();
        // If the server refresh fails, the cached Patients and QueueList stay as they are.
        if (!result.IsSuccess)
            return;

        var tasks = await _patientRepository.GetQueueList();
        var queues = tasks;
        queues = SetQueueOrder(queues);

        _allPatients = await GetPatients();
        _isPhoneNumbersFilled = false;

        // Run on main thread to avoid access exception
        App.InvokeOnMainThread(() =>
        {
            Patients = _allPatients;
            QueueList = queues;
        });
    }

    private async Task<IEnumerable<Patient>?> GetPatients()
    {
        var allPatients = await _patientRepository.All();
        _allRelations = await _patientRepository.AllRelations();

        // Combines the icon flags of all relations of each patient with bitwise OR, so relations
        // with 1 and 4 give 5. Patients without relations get 0.
        var icons = _allRelations.GroupBy(x => x.PatientId)
                  .ToDictionary(x => x.Key, x => x.Aggregate(0, (i, relation) => i|relation.Icons));
        var now = MobileUnity.Resolve<IDateTimeService>().Now;
        
        foreach (var p in allPatients)
        {
            p.Icons = icons.GetValueOrDefault(p.Id, 0);
            p.HasOnlineAccount = !string.IsNullOrEmpty(p.ApplicationUserId);

            // Without a birth date both Age and the HasVitaleCard check are skipped.
            if (!p.BirthDate.HasValue)
                continue;

            p.Age = p.BirthDate.Value.GetAgeString(now);

            if (!string.IsNullOrEmpty(p.Nir))
                p.HasVitaleCard = true;
        }

        return allPatients;
    }

    public void UpdateQueue()
    {
        // Does nothing when the queue is null or empty.
        if (QueueList?.Any() != true)
            return;

        var patientsQueue = QueueList;
        patientsQueue = SetQueueOrder(patientsQueue);

        // Run on main thread to avoid access exception
        App.InvokeOnMainThread(() => QueueList = patientsQueue);
    }

    /// <summary>
    /// Returns a new sorted list. Creation and any unlisted key sort newest creation first.
    /// </summary>
    private List<PatientQueueModel> SetQueueOrder(List<PatientQueueModel> patientsQueue)
    {
        switch (SelectedQueueFilter.Key)
        {
            case QueueFilter.CreationAsc:
                patientsQueue = patientsQueue.OrderBy(x => x.MaxCreationDate).ToList();
                break;
            case QueueFilter.Confirmation:
                patientsQueue = patientsQueue.OrderByDescending(x => x.MaxConfirmationDate).ToList();
                break;
            case QueueFilter.ConfirmationdAsc:
                patientsQueue = patientsQueue.OrderBy(x => x.MaxConfirmationDate).ToList();
                break;
            case QueueFilter.Alpha:
                patientsQueue = patientsQueue.OrderBy(x => x.Patient.LastName).ToList();
                break;
            case QueueFilter.AlphaDesc:
                patientsQueue = patientsQueue.OrderByDescending(x => x.Patient.LastName).ToList();
                break;
            case QueueFilter.Creation:
            default:
                patientsQueue = patientsQueue.OrderByDescending(x => x.MaxCreationDate).ToList();
                break;
        }

        return patientsQueue;
    }

    private IEnumerable<Patient>? _patients;
    public IEnumerable<Patient>? Patients
    {
        get => _patients;
        set
        {
            // Compares by reference, so assigning a new sequence always notifies, even with the
            // same content.
            if (Equals(_patients, value))
                return;
            
            _patients = value;
            // GroupedPatientsForIosAndroid is computed from Patients, so bindings to it must be
            // told to re-read.
            RaisePropertyChanged(nameof(GroupedPatientsForIosAndroid));
            RaisePropertyChanged(nameof(Patients));
            RaisePropertyChanged(() => GroupedPatientsForIosAndroid);
        }
    }

    public List<PatientGrouping> GroupedPatientsForIosAndroid
    {
        get
        {
            // Groups by NameSort after sorting by last and first name. GroupBy keeps the order of
            // each key's first appearance, so groups and their members stay in name order.
            var groupedPatients = Patients
                 .OrderBy(x => x.LastName)
                 .ThenBy(x => x.FirstName)
                 .GroupBy(x => x.NameSort)
                 .Select(x => new PatientGrouping(x.Key, x))
                 .ToList();

            // Groups whose key does not start with a letter, such as "1" or "#", get a blank " "
            // header.
            groupedPatients.Where(x => !char.IsLetter(x.Key[0])).ToList().ForEach(x => { x.Key = " "; });

            return new(groupedPatients);
        }
    }

    private List<PatientQueueModel>? _queueList;
    public List<PatientQueueModel>? QueueList
    {
        get => _queueList;
        set
        {
            if (Equals(_queueList, value))
                return;

            _queueList = value;
            RaisePropertyChanged(nameof(QueueList));
        }
    }

    private List<PickerItem<QueueFilter>>? _queueFilters;
    public List<PickerItem<QueueFilter>>? QueueFilters
    {
        get => _queueFilters;
        set
        {
            if (Equals(_queueFilters, value))
                return;

            _queueFilters = value;
            RaisePropertyChanged(nameof(QueueFilters));
        }
    }

    
    private PickerItem<QueueFilter>? _selectedQueueFilter;
    public PickerItem<QueueFilter> SelectedQueueFilter
    {
        get => _selectedQueueFilter!;
        set
        {
            // Changing the selection saves it but does not reorder QueueList. UpdateQueue applies
            // the new order.
            if (value == _selectedQueueFilter)
                return;
            _selectedQueueFilter = value;
            UserSettings.Current.LastQueueFilter  = value.Key;
            UserSettings.Current.Save();
            RaisePropertyChanged(nameof(SelectedQueueFilter));
        }
    }

    private async Task FillPhoneNumbers()
    {
        await _phoneFillingLock.WaitAsync();
        try
        {
            if (_isPhoneNumbersFilled || _allPatients is null)
                return;
            // Snapshot of the set being filled, compared again after the await.
            var patients = _allPatients;
            await MobileUnity.Resolve<PatientRepository>().FillPhonesForSearch(patients);
            // Marks the set filled only if no refresh replaced _allPatients during the await.
            // Otherwise the new set still needs its phone numbers.
            _isPhoneNumbersFilled = ReferenceEquals(patients, _allPatients);
        }
        finally 
        { 
            _phoneFillingLock.Release(); 
        }
    }

    /// <summary>
    /// Each read creates a new Command that runs RefreshAsync directly on the invoking context.
    /// </summary>
    public ICommand RefreshCommand => new Command(async () => await RefreshAsync());
}
