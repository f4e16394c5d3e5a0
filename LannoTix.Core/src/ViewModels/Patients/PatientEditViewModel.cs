/*
 * Drives the form for creating or editing a patient. Initialize runs once per instance: for a
 * non-zero id it loads the patient and its physician relation from PatientRepository, and for id 0
 * or a missing patient it builds empty ones with default appointment limits. Several bound
 * properties write straight into the shared Patient and Relation objects, so those must exist
 * before the properties are set and before SetOptions runs. Validate packs Patient, Relation and
 * Icons into a PatientEditModelApi, adds the mail and hour window depending on the case, then
 * calls Create or Update on the patient web service and keeps the returned summary in
 * PatientSummaryFromApi.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api.PatientModels;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;

namespace LannoTix.Core.ViewModels.Patients
{
    public class PatientEditViewModel : PageViewModelBase
    {
        /// <summary>
        /// Both repositories are resolved from the MobileUnity container when the instance is
        /// constructed, not on first use.
        /// </summary>
        readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
        readonly ParametersRepository _parametersRepository = MobileUnity.Resolve<ParametersRepository>();
        private PickerItem<SexOption> _selectedSexOption;
        /// <summary>
        /// Id passed to Initialize; ValidateAsync calls Create when it is 0 and Update otherwise.
        /// </summary>
        private int _patientId;
        /// <summary>
        /// Set before any await in Initialize, so a second or overlapping call returns at once and
        /// keeps the objects already loaded and edited.
        /// </summary>
        private bool _isInitialized;
        private bool _isNewPatient;
        private Patient _patient;
        private bool _createAccount;
        private bool _filterSlots;
        private bool _showRelationInformation;
        private PatientSummary _patientSummaryFromApi;
        private PhysicianPatientRelation _relation;
        private List<PickerItem<SexOption>> _sexOptions;
        private string _title;
        private int[] _icons;
        private string _userName;
        private string _mail;
        private System.DateTime _filterSlotsStart;
        private System.DateTime _filterSlotsEnd;

        public PatientEditViewModel()
        {
            // Default title for the creation case; InitializePatient replaces it with the
            // patient's last and first name.
            Title = "Nouveau patient";
        }

        /// <summary>
        /// Initialisation
        /// </summary>
        /// <param name="patientId">
        /// 0 si création de patient,
        /// toutes autres valeurs correspond à un Id réel du patient.
        /// </param>
        public async Task Initialize(int patientId)
        {
            // Being offline only shows an error message; initialization still goes on and loads
            // from the local repository.
            if(!MobileUnity.Resolve<IConnectivityService>().IsConnected)
            {
                MessageBox.SetMessage(MessageType.Error, "Connectez vous à internet avant de valider votre patient");
            }

            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            _patientId = patientId;

            if (patientId == 0)
            {
                await InitializeNewPatient();
            }
            else
            {
                await InitializePatient(patientId);
            }

            // Raised here because IsNewPatient starts false, so InitializePatient setting it to
            // false again changes nothing and its setter raises no notification.
            RaisePropertyChanged(() => HasAccountInformation);
            // Must follow loading: SetOptions reads Patient.IsGenderMale, and choosing the
            // selected item writes the sex back into Patient through the SelectedSexOption setter.
            SetOptions();
        }

        private async Task InitializePatient(int patientId)
        {
            IsNewPatient = false;

            // A null result or a result without a patient falls back to creation, but _patientId
            // keeps the non-zero id, so ValidateAsync will still call Update.
            var data = await _patientRepository.One(patientId);
            if (data?.Patient == null)
            {
                await InitializeNewPatient();
                return;
            }

            Patient = data.Patient;
            Relation = data;

            // The relation section is shown only when the patient is already linked to an
            // application user, for example a non-empty ApplicationUserId.
            ShowRelationInformation = !string.IsNullOrEmpty(Patient.ApplicationUserId);

            Title = Patient.LastName + " " + Patient.FirstName;
            // Goes through the FilterSlots setter, which writes the same value back to
            // Relation.FilterSlots, so Relation must be set first.
            FilterSlots = Relation.FilterSlots;
            // The relation stores icons as one integer; they are expanded to an array here and
            // sent back as an array in PatientEditModelApi.
            Icons = IconsHelper.IntToIconArray(Relation.Icons);

        }

        private async Task InitializeNewPatient()
        {
            IsNewPatient = true;

            // Relation must be created before SetDefaultParameters, which writes the appointment
            // limits into it.
            Patient = new Patient();
            Relation = new PhysicianPatientRelation();
            await SetDefaultParameters();
        }

        public bool IsNewPatient
        {
            get => _isNewPatient;
            set
            {
                if (_isNewPatient == value)
                {
                    return;
                }

                _isNewPatient = value;
                // HasAccountInformation is derived from this value, so its notification is raised
                // along with this one.
                RaisePropertyChanged(() => HasAccountInformation);
                RaisePropertyChanged(() => IsNewPatient);
            }
        }

        public Patient Patient
        {
            get => _patient;
            set
            {
                if (Equals(_patient, value))
                {
                    return;
                }

                _patient = value;
                RaisePropertyChanged(() => Patient);
            }
        }

        public PatientSummary PatientSummaryFromApi
        {
            get => _patientSummaryFromApi;
            set
            {
                if (Equals(_patientSummaryFromApi, value))
                {
                    return;
                }

                _patientSummaryFromApi = value;
                RaisePropertyChanged(() => PatientSummaryFromApi);
            }
        }

        public PhysicianPatientRelation Relation
        {
            get => _relation;
            set
            {
                if (Equals(_relation, value))
                {
                    return;
                }

                _relation = value;
                RaisePropertyChanged(() => Relation);
            }
        }

        public List<PickerItem<SexOption>> SexOptions
        {
            get => _sexOptions;
            set
            {
                if (Equals(_sexOptions, value))
                {
                    return;
                }

                _sexOptions = value;
                RaisePropertyChanged(() => SexOptions);
            }
        }

        public PickerItem<SexOption> SelectedSexOption
        {
            get => _selectedSexOption;
            set
            {
                if (Equals(value, _selectedSexOption))
                {
                    return;
                }

                _selectedSexOption = value;
                // None maps to null, Male to true and Female to false in Patient.IsGenderMale; any
                // other key throws. This writes into Patient, so Patient must already be loaded.
                switch (value.Key)
                {
                    case SexOption.None:
                        Patient.IsGenderMale = null;
                        break;
                    case SexOption.Male:
                        Patient.IsGenderMale = true;
                        break;
                    case SexOption.Female:
                        Patient.IsGenderMale = false;
                        break;

                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                RaisePropertyChanged(() => SelectedSexOption);

            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public int[] Icons
        {
            get => _icons;
            set
            {
                // Arrays are compared by reference here, so assigning a new array with the same
                // contents still raises a notification.
                if (Equals(_icons, value))
                {
                    return;
                }

                _icons = value;
                RaisePropertyChanged(() => Icons);
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                if (string.Equals(_userName, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        public string Mail
        {
            get => _mail;
            set
            {
                if (string.Equals(_mail, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _mail = value;
                RaisePropertyChanged(() => Mail);
            }
        }

        public System.DateTime FilterSlotsStart
        {
            get => _filterSlotsStart;
            set
            {
                if (System.DateTime.Equals(_filterSlotsStart, value))
                {
                    return;
                }

                _filterSlotsStart = value;
                RaisePropertyChanged(() => FilterSlotsStart);
            }
        }

        public System.DateTime FilterSlotsEnd
        {
            get => _filterSlotsEnd;
            set
            {
                if (System.DateTime.Equals(_filterSlotsEnd, value))
                {
                    return;
                }

                _filterSlotsEnd = value;
                RaisePropertyChanged(() => FilterSlotsEnd);
            }
        }

        public bool CreateAccount
        {
            get => _createAccount;
            set
            {
                if (value == _createAccount)
                {
                    return;
                }
                _createAccount = value;
                // Mirrored into Patient.CreateAccount, which ValidateAsync reads to decide whether
                // to send the mail and hour window; it also shows or hides the relation section.
                Patient.CreateAccount = value;
                ShowRelationInformation = value;
                RaisePropertyChanged(() => CreateAccount);
            }
        }

        public bool ShowRelationInformation
        {
            get => _showRelationInformation;
            set
            {
                if (value == _showRelationInformation)
                {
                    return;
                }

                _showRelationInformation = value;
                // Raised because HasAccountInformation depends on this flag.
                RaisePropertyChanged(() => HasAccountInformation);
                RaisePropertyChanged(() => ShowRelationInformation);
            }
        }

        /// <summary>
        /// For example, an existing patient with no ApplicationUserId and CreateAccount off gives
        /// false || false, which is false.
        /// </summary>
        public bool HasAccountInformation => IsNewPatient || ShowRelationInformation;

        public bool FilterSlots
        {
            get => _filterSlots;
            set
            {
                if (value == _filterSlots)
                {
                    return;
                }

                _filterSlots = value;
                // Kept in step with Relation.FilterSlots, which is sent to the API through
                // PatientEditModelApi.
                Relation.FilterSlots = value;
                RaisePropertyChanged(() => FilterSlots);
            }
        }

        public async Task<bool> Validate()
        {
            // Task.Run unwraps the async delegate, so the whole validation runs on the thread pool
            // and the caller awaits the final bool.
            return await Task.Run(ValidateAsync);
        }

        /// <summary>
        /// Valide les informations nécessaire à la création du patient.
        /// </summary>
        private async Task<bool> ValidateAsync()
        {
            // A second validation while one is busy returns false without sending anything.
            if (IsBusy)
            {
                return false;
            }

            // The finally block runs on every exit from here, including the early returns, so
            // ValidationSemaphore is released and IsBusy is cleared each time.
            try
            {
                if (!await VerificationAndLock())
                {
                    return false;
                }

                var newPatient = new PatientEditModelApi(Patient, Relation, Icons);

                if (IsNewPatient)
                {
                    if (Patient.CreateAccount)
                    {
                        newPatient.Mail = Mail;
                        // Hours are sent in 24-hour format, so a start at 2:05 pm becomes "14:05".
                        newPatient.StartHour = FilterSlotsStart.ToString("HH:mm");
                        newPatient.EndHour = FilterSlotsEnd.ToString("HH:mm");
                    }
                }
                else

                // existing patient who already has an account and wants to filter slots.
                if (!string.IsNullOrEmpty(Patient.ApplicationUserId) && FilterSlots)
                {
                    // The else before the if above binds to that if, so this branch is reached
                    // only for existing patients that have an application user and FilterSlots
                    // turned on.
                    newPatient.StartHour = FilterSlotsStart.ToString("HH:mm");
                    newPatient.EndHour = FilterSlotsEnd.ToString("HH:mm");
                }

                var restService = MobileUnity.Resolve<IPatientWebService>();
                // The choice depends on the id given to Initialize, not on IsNewPatient.
                var response = _patientId == 0
                    ? await restService.Create(newPatient)
                    : await restService.Update(newPatient);

                // Success is read from the service's IsSuccess state after the call, and on
                // failure the service itself is passed to MessageBox to show its error.
                if (!restService.IsSuccess)
                {
                    MessageBox.SetMessage(restService);
                    return false;
                }

                // A successful call with no response body is still reported as a failure, with a
                // warning shown.
                if (response == null)
                {
                    MessageBox.SetMessage(MessageType.Warning,
                        "La création a réussi mais la réponse est inattendue.", false);
                    return false;
                }

                // Kept for the caller to read after Validate returns true.
                PatientSummaryFromApi = response;
            }
            finally
            {
                ValidationSemaphore.Release();
                IsBusy = false;
            }

            return true;
        }

        private async Task SetDefaultParameters()
        {
            // Cached physician parameters are used first; otherwise they are refreshed from the
            // repository and read again from UserSettings, and if the refresh fails both limits
            // fall back to 5.
            var parameters = UserSettings.Current.PhysicianParameters;
            if (parameters != null)
            {
                Relation.AppointmentMaxInAWeek = parameters.AppointmentMaxInAWeekDefault;
                Relation.AppointmentMaxToTake = parameters.AppointmentMaxToTakeDefault;
                return;
            }

            var result = await _parametersRepository.Refresh();
            if (result.IsSuccess)
            {
                // The refreshed values are read back from UserSettings, not from the refresh
                // result.
                parameters = UserSettings.Current.PhysicianParameters;
                Relation.AppointmentMaxInAWeek = parameters.AppointmentMaxInAWeekDefault;
                Relation.AppointmentMaxToTake = parameters.AppointmentMaxToTakeDefault;
            }
            else
            {
                // Arbitrairement je met 5
                Relation.AppointmentMaxInAWeek = 5;
                Relation.AppointmentMaxToTake = 5;
            }
        }

        private void SetOptions()
        {
            // Picker order is None, Female, Male; SetOptions rebuilds the list on every call.
            SexOptions = new List<PickerItem<SexOption>>
                             {
                                 new PickerItem<SexOption>(SexOption.None, "Non défini"),
                                 new PickerItem<SexOption>(SexOption.Female, "Femme"),
                                 new PickerItem<SexOption>(SexOption.Male, "Homme"),
                             };

            var sex = SexOption.None;

            if (Patient.IsGenderMale != null)
            {
                // For example, IsGenderMale true selects Male, false selects Female, and null
                // keeps None.
                sex = Patient.IsGenderMale == true
                          ? SexOption.Male
                          : SexOption.Female;
            }

            SelectedSexOption = SexOptions.First(x => x.Key == sex);
        }
    }
}
