/*
 * Matches patients read from the bridge service's engine against the patients held by
 * PatientRepository, then uploads them in batches of Take. VerifyPatient must run before Send: it
 * fills _localPatients, gives each matched entry the Id of its repository patient as RemoteId,
 * copies the LocalRef onto that repository patient, and builds Filter with the counts. Every later
 * step splits the list by RemoteId alone, with 0 meaning new and anything else meaning updated.
 * Send posts new patients and then updated ones, advancing Progress once per batch, and finally
 * stores the newest modification date in UserSettings.
 */
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Services;
using LannoTix.Core.Interfaces.Sync;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api.Bulk;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using System.Collections.ObjectModel;

#nullable enable

namespace LannoTix.Core.ViewModels.Sync
{
    public class SyncPatientViewModel : PageViewModelBase
    {
        /// <summary>
        /// Null until VerifyPatient succeeds. It is shared by UpdatePatients, InitializeProgress
        /// and both upload loops, and the RemoteId values written into its entries carry the
        /// new/updated split between them.
        /// </summary>
        private List<Patient>? _localPatients;

        #region Properties

        private List<Patient>? _patients;
        public List<Patient>? Patients
        {
            get => _patients;
            set
            {
                if (Equals(_patients, value)) return;
                _patients = value;
                RaisePropertyChanged();
            }
        }
        private double _progress;
        public double Progress
        {
            get => _progress;
            set
            {
                if (_progress == value) return;
                _progress = value;
                RaisePropertyChanged();
            }
        }
        private string? _progressMessage;
        public string? ProgressMessage
        {
            get => _progressMessage;
            set
            {
                if (string.Equals(_progressMessage, value,
                    StringComparison.Ordinal)) return;
                _progressMessage = value;
                RaisePropertyChanged();
            }
        }
        private bool _showProgress;
        public bool ShowProgress
        {
            get => _showProgress;
            set
            {
                if (_showProgress == value) return;
                _showProgress = value;
                RaisePropertyChanged();
            }
        }
        private bool _showResults;
        public bool ShowResults
        {
            get => _showResults;
            set
            {
                if (_showResults == value) return;
                _showResults = value;
                RaisePropertyChanged();
            }
        }

        private bool _showNews = true;
        public bool ShowNews
        {
            get => _showNews;
            set
            {
                if (_showNews == value) return;
                _showNews = value;
                RaisePropertyChanged();
            }
        }

        private bool _showUpdated = true;
        public bool ShowUpdated
        {
            get => _showUpdated;
            set
            {
                if (_showUpdated == value) return;
                _showUpdated = value;
                RaisePropertyChanged();
            }
        }

        private string? _message;
        public string? Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value,
                    StringComparison.Ordinal)) return;
                _message = value;
                RaisePropertyChanged();
            }
        }

        public SyncVerificationViewModel SyncVerificationViewModel { get; }

        private ObservableCollection<string> _messages = new ObservableCollection<string>();
        public ObservableCollection<string> Messages
        {
            get => _messages;
            set
            {
                if (Equals(_messages, value)) return;
                _messages = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Filter

        private List<PickerItem<SyncStatusFilterEnum>> _filter;
        public List<PickerItem<SyncStatusFilterEnum>> Filter
        {
            get => _filter;
            set
            {
                if (Equals(_filter, value)) return;
                _filter = value;
                RaisePropertyChanged();
            }
        }

        private PickerItem<SyncStatusFilterEnum> _selectedSyncStatusFilter;
        public PickerItem<SyncStatusFilterEnum> SelectedSyncStatusFilter
        {
            get => _selectedSyncStatusFilter;
            set
            {
                if (Equals(_selectedSyncStatusFilter, value)) return;
                _selectedSyncStatusFilter = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        public SyncPatientViewModel()
        {
            // Receives this view model's Initialize as a delegate, and Initialize in turn awaits
            // the child's Initialize.
            SyncVerificationViewModel = new SyncVerificationViewModel(Initialize);
        }

        public async Task Initialize()
        {
            await SyncVerificationViewModel.Initialize();
        }

        /// <summary>
        /// Tries three matches per engine patient, in order: linked reference or exact name, then
        /// phone, then partial name. Each match writes the link both ways, so a repository patient
        /// that gets a LocalRef is skipped by every later pass that requires an empty LocalRef. Any
        /// exception is shown in Message, and IsBusy is cleared in every case.
        /// </summary>
        public async Task VerifyPatient()
        {
            // Resolved outside the try block, so a failure here reaches the caller without setting
            // Message.
            IEngine bridgeService = MobileUnity.Resolve<IBridgeService>().GetEngineService();

            try
            {
                IsBusy = true;
                int newCount = 0;
                int updateCount = 0;

                PatientRepository patientRepository = MobileUnity.Resolve<PatientRepository>();
                await patientRepository.Refresh();
                IEnumerable<Patient>? patientsFromDb = await patientRepository.All();
                Dictionary<string, List<int>> phoneBook = await patientRepository.GetPhoneBook();
                // Passed to GetPatients. It is null when the repository holds no physician
                // relations. The sort by last name, then first name, fixes both the display order
                // and the order in which engine patients claim repository patients.
                DateTime? syncDate = await GetMaxModificationDate(patientRepository);
                _localPatients = bridgeService.GetPatients(syncDate)
                    .OrderBy(x => x.LastName).ThenBy(x => x.FirstName)
                    .ToList();
                
                List<Patient> newPatients = [];
                foreach (Patient localPatient in _localPatients)
                {
                    // Removes diacritics, spaces and hyphens and uppercases, so "Le Blanc" and
                    // "Le-Blanc" normalise identically. A null first name concatenates as empty,
                    // so exactSearch is then just the last name.
                    string firstName = localPatient.FirstName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
                    string lastName = localPatient.LastName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
                    var exactSearch = firstName + lastName;

                    // First pass: same local reference, or exact normalised full name of a remote
                    // patient not yet linked to a local reference. The first match wins, so
                    // duplicates in the remote list resolve to whichever comes first.
                    Patient? patientFromDb = patientsFromDb.FirstOrDefault(x => x.LocalRef == localPatient.LocalRef || string.IsNullOrEmpty(x.LocalRef) && x.ExactSearch == exactSearch);
                    if (patientFromDb is not null)
                    {
                        // RemoteId links the engine patient to the repository Id, and LocalRef
                        // marks that repository patient as taken for the rest of this run.
                        localPatient.RemoteId = patientFromDb.Id;
                        patientFromDb.LocalRef = localPatient.LocalRef;
                        updateCount++;
                    }
                    else
                    {
                        // non trouvé par ses identifiants et nom, prénom
                        // on va vérifier par le téléphone
                        if (localPatient.PhoneNumbers.Any() && localPatient.FirstName is not null)
                        {
                            // Reached only when there is at least one phone number and a non-null
                            // FirstName, which SearchWithPhone dereferences. A hit skips the name
                            // pass through continue.
                            patientFromDb = SearchWithPhone(localPatient, phoneBook, patientsFromDb);
                            if (patientFromDb is not null)
                            {
                                localPatient.RemoteId = patientFromDb.Id;
                                patientFromDb.LocalRef = localPatient.LocalRef;
                                updateCount++;
                                continue;
                            }
                        }
                        // Reached also when FirstName is null; such a patient is not matched by
                        // name below and counts as new.
                        var localFirstName = localPatient.FirstName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
                        var localLastName = localPatient.LastName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
                        // Each name may contain the other, so local "JEAN" matches remote
                        // "JEANLUC" and the reverse is also true. Only unlinked repository
                        // patients with a first name qualify, and the first one in repository
                        // order wins.
                        patientFromDb = patientsFromDb
                                            .Where(x => localFirstName is not null && localLastName is not null &&
                                                        string.IsNullOrEmpty(x.LocalRef) &&
                                                        x.FirstName is not null &&
                                                        (x.FirstNameUpper.Contains(localFirstName) || localFirstName.Contains(x.FirstNameUpper)) &&
                                                        (x.LastNameUpper.Contains(localLastName) || localLastName.Contains(x.LastNameUpper))
                                                        )
                                            .ToList()
                                            .FirstOrDefault();

                        if (patientFromDb is not null)
                        {
                            localPatient.RemoteId = patientFromDb.Id;
                            patientFromDb.LocalRef = localPatient.LocalRef;
                            updateCount++;
                        }
                        else
                        {
                            newPatients.Add(localPatient);
                            // These counters only feed the filter labels. UpdatePatients and Send
                            // derive the split again from RemoteId.
                            newCount++;
                        }
                    }
                }

                // For 3 unmatched and 12 matched patients, the labels read "Tous", "Nouveaux (3)"
                // and "Mis à jour (12)".
                Filter = new List<PickerItem<SyncStatusFilterEnum>>
                {
                    new PickerItem<SyncStatusFilterEnum>(SyncStatusFilterEnum.All, "Tous"),
                    new PickerItem<SyncStatusFilterEnum>(
                        SyncStatusFilterEnum.New, $"Nouveaux ({newCount})"),
                    new PickerItem<SyncStatusFilterEnum>(
                        SyncStatusFilterEnum.Updated, $"Mis à jour ({updateCount})"),
                };

                // The SelectedSyncStatusFilter setter does not refresh the list, so UpdatePatients
                // is called explicitly after it.
                SelectedSyncStatusFilter = Filter.First();
                UpdatePatients();
                ShowResults = true;
            }
            catch (Exception ex)
            {
                Message = ex.ToString();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Walks the local numbers in order and normalises each with To9NumbersPhone to look it up
        /// in phoneBook. For the first number that yields a candidate, it returns that candidate.
        /// Candidates are unlinked repository patients whose Id is listed for that number. A
        /// first-name containment match is preferred, and a patient with no first name is the
        /// fallback. Numbers whose candidates all fail fall through to the next number. Requires a
        /// non-null FirstName.
        /// </summary>
        private static Patient? SearchWithPhone(Patient localPatient, Dictionary<string, List<int>> phoneBook, IEnumerable<Patient> patientsFromDb)
        {
            // dictionnaire avec clé = n°tél et valeur = liste d'id patient avec ce n° tél
            // >> on recherchera un élément : "FirstName" check avec contains
            foreach (PhoneNumber phoneNumber in localPatient.PhoneNumbers)
            {
                if (phoneBook.TryGetValue(phoneNumber.Phone.To9NumbersPhone(), out List<int> phoneBookPatients))
                {
                    // on a correspondance, on check les prénoms
                    var localFirstName = localPatient.FirstName.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
                    var phoneDbPatients = patientsFromDb
                                            .Where(x => string.IsNullOrEmpty(x.LocalRef) && phoneBookPatients.Contains(x.Id))
                                            .ToList();
                    // on recherche en priorité avec le prénom (l'un contenant l'autre),
                    // si pas de résultat, on reprend avec le check "person.FirstName is null" (on recherchera avec le n°tél seul)
                    Patient? patient = phoneDbPatients
                        .FirstOrDefault(x => x.FirstNameUpper is not null && (x.FirstNameUpper.Contains(localFirstName) || localFirstName.Contains(x.FirstNameUpper)));
                    patient ??= phoneDbPatients.FirstOrDefault(x => x.FirstName is null);
                    if (patient is not null) return patient;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when there are no relations. Otherwise it returns the newest
        /// LocalModificationDateTime, raised to PatientSyncStartDate when that is older.
        /// </summary>
        private static async Task<DateTime?> GetMaxModificationDate(PatientRepository patientRepository)
        {
            IEnumerable<PhysicianPatientRelation> physicianPatientRelations = await patientRepository.AllRelations();

            if (physicianPatientRelations == null || !physicianPatientRelations.Any())
            {
                return null;
            }

            // The Any check yields null when every relation's date is null.
            DateTime? maxLocalModificationDateTime = physicianPatientRelations.Any(x => x.LocalModificationDateTime != null) ?
                                                     physicianPatientRelations.Max(x => x.LocalModificationDateTime) :
                                                     null;

            // Written as a negated >= so that a null maximum also compares false and is replaced
            // by the start date. A maximum before the start date becomes the start date, and a
            // later one is kept.
            if (!(maxLocalModificationDateTime >= UserSettings.Current.PatientSyncStartDate))
            {
                maxLocalModificationDateTime = UserSettings.Current.PatientSyncStartDate;
            }

            return maxLocalModificationDateTime;
        }

        public void ToggleNew()
        {
            ShowNews = !ShowNews;
            UpdatePatients();
        }

        public void ToggleUpdated()
        {
            ShowUpdated = !ShowUpdated;
            UpdatePatients();
        }

        /// <summary>
        /// A null selection or All exposes _localPatients itself rather than a copy. New and
        /// Updated build fresh lists filtered on RemoteId equal to 0 or different from 0. Those two
        /// branches need _localPatients to be set by VerifyPatient first.
        /// </summary>
        private void UpdatePatients()
        {
            if (SelectedSyncStatusFilter is null || SelectedSyncStatusFilter.Key == SyncStatusFilterEnum.All)
            {
                Patients = _localPatients;
                return;
            }

            switch (SelectedSyncStatusFilter.Key)
            {
                case SyncStatusFilterEnum.New:
                    Patients = _localPatients.Where(x => x.RemoteId == 0).ToList();
                    break;
                case SyncStatusFilterEnum.Updated:
                    Patients = _localPatients.Where(x => x.RemoteId != 0).ToList();
                    break;
            }
        }

        /// <summary>
        /// Does nothing before a successful VerifyPatient or when it found no patients. Batch
        /// failures do not stop the loops, and the sync date is stored afterwards in either case.
        /// Only TaskCanceledException is swallowed; other exceptions propagate after the finally
        /// block has run.
        /// </summary>
        public async Task Send()
        {
            if (_localPatients?.Any() != true) return;

            try
            {
                ShowProgress = true;
                InitializeProgress();
                // Yields for 100 ms after showing the progress state and before the first upload
                // starts.
                await Task.Delay(100);

                await SendNewPatients();
                await SendUpdatedPatients();
                ProgressMessage = "Synchronisation";

                PatientRepository patientRepository = MobileUnity.Resolve<PatientRepository>();
                await patientRepository.Refresh();

                // The newest LocalModificationDateTime among all verified patients becomes
                // VegaLastPatientSync.
                DateTime? maxLocalModificationDateTime = _localPatients.Max(x => x.LocalModificationDateTime);
                UserSettings.Current.VegaLastPatientSync = maxLocalModificationDateTime;
                UserSettings.Current.Save();

            }
            catch (TaskCanceledException)
            {
                // ignore
            }
            finally
            {
                // Leaves "Terminé" visible for two seconds, then hides the progress display and
                // resets it to zero.
                ProgressMessage = "Terminé";
                await Task.Delay(2000);
                ShowProgress = false;
                Progress = 0;
            }
        }

        /// <summary>
        /// Counts batches as ceil(count / Take). For example, 250 new and 30 matched patients give
        /// 3 + 1 = 4 batches and a step of 0.25. Send guarantees at least one patient, and every
        /// patient is either new or updated, so totalBatches is never zero.
        /// </summary>
        private void InitializeProgress()
        {
            ProgressMessage = "Envoi en cours...";
            var newBatches = (int)Math.Ceiling(_localPatients.Count(x => x.RemoteId == 0) / (double)Take);
            var updatedBatches = (int)Math.Ceiling(_localPatients.Count(x => x.RemoteId != 0) / (double)Take);
            int totalBatches = updatedBatches + newBatches;
            _step = 1.0 / totalBatches;
            _currentLoop = 0;
        }

        private double _step = 0;
        private int _currentLoop = 0;
        /// <summary>
        /// Called once per batch before its request, so with 4 batches Progress reads 0.25, 0.5,
        /// 0.75 and then 1.0 as the last batch starts.
        /// </summary>
        private void IncrementProgress()
        {
            _currentLoop++;
            Progress = _currentLoop * _step;
        }

        /// <summary>
        /// Batch size shared by both upload loops and by InitializeProgress. The progress step is
        /// correct only while all three use the same value.
        /// </summary>
        private const int Take = 100;




        /// <summary>
        /// One model is reused for every batch, and only Patients is replaced each time. Physicians
        /// holds just the current office physician. Patients receives a deferred Select over the
        /// newPatients snapshot, which runs when the service enumerates it.
        /// </summary>
        private async Task SendNewPatients()
        {
            ProgressMessage = "Nouveau patients";

            var model = new BulkPatientModel
            {
                Physicians = [UserSettings.Current.OfficePhysicians.Current],
            };

            var skip = 0;
            // Snapshot of the unmatched patients, taken from RemoteId as set by VerifyPatient.
            var newPatients = _localPatients.Where(x => x.RemoteId == 0).ToList();
            while (skip < newPatients.Count)
            {
                model.Patients = newPatients
                    .Skip(skip)
                    .Take(Take)
                    .Select(x => new PatientAdminCreation(x));

                IncrementProgress();
                IPatientWebService patientService = MobileUnity.Resolve<IPatientWebService>();
                string patients = await patientService.CreatePatients(model);
                if (patientService.IsSuccess)
                {
                    // Each successful batch appends the service's raw response string to Messages.
                    Messages.Add(patients);
                }
                else
                {
                    SetServiceErrors(patientService);
                }
                // Advances whether or not the batch succeeded, so a failed batch is not retried.
                skip += Take;
            }
        }

        /// <summary>
        /// Same batching as SendNewPatients, but it sends the matched patients, again mapped
        /// through PatientAdminCreation, to UpdatePatients.
        /// </summary>
        private async Task SendUpdatedPatients()
        {
            var model = new BulkPatientModel
            {
                Physicians = [UserSettings.Current.OfficePhysicians.Current],
            };

            var skip = 0;
            var updated = _localPatients.Where(x => x.RemoteId != 0).ToList();
            while (skip < updated.Count)
            {
                model.Patients = updated
                    .Skip(skip)
                    .Take(Take)
                    .Select(x => new PatientAdminCreation(x));

                IncrementProgress();
                IPatientWebService patientService = MobileUnity.Resolve<IPatientWebService>();
                string patients = await patientService.UpdatePatients(model);
                if (patientService.IsSuccess)
                {
                    Messages.Add(patients);
                }
                else
                {
                    SetServiceErrors(patientService);
                }
                skip += Take;
            }
        }

        private void SetServiceErrors(IPatientWebService serviceBase)
        {
        }
    }
}
