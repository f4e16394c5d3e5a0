/*
 * Drives a page that creates or edits a prescription and its prescriber. Each of three Initialize
 * overloads sets EditOrigin, fills a shared PrescriptionsSelectorViewModel and then calls
 * InitializePickers. The _isLoaded flag lets only the first Initialize call set up the page. A
 * later call to the id overload only reloads the current prescriber, and a later call to either
 * other overload does nothing. SetPrescriber keeps PrescriberName and PrescriberErrors in step
 * with the selector's prescriber. Validate either returns at once for the selector origin or
 * builds a PrescriptionModel and sends it to the prescription web service, reporting failures
 * through MessageBox.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using LannoTix.Core.Extensions;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using Calnotia.Billing.Models.Enums;
using Calnotia.Billing.RG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Core.ViewModels.Prescriptions
{
    /// <summary>
    /// Editon d'un ordonnance
    /// </summary>
    internal class PrescriptionEditViewModel : PageViewModelBase
    {
        /// <summary>
        /// Both repositories are resolved from MobileUnity when the instance is built, not when
        /// they are first used.
        /// </summary>
        private readonly PrescriptionRepository _prescriptionRepository = MobileUnity.Resolve<PrescriptionRepository>();
        private readonly PrescriberRepository _prescriberRepository = MobileUnity.Resolve<PrescriberRepository>();

        /// <summary>
        /// Id given to the id overload of Initialize; 0 means a new prescription.
        /// </summary>
        private int _prescriptionId;
        /// <summary>
        /// True when the id was 0 or when no stored prescription was found for it.
        /// </summary>
        private bool _isNewPrescription;
        /// <summary>
        /// Set by the first Initialize call of any overload and checked by all of them, so the page
        /// is set up only once.
        /// </summary>
        private bool _isLoaded;

        private string title;
        public string Title
        {
            get => title;
            private set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                RaisePropertyChanged();
            }
        }

        private string buttonText;
        public string ButtonText
        {
            get => buttonText;
            private set
            {
                if (string.Equals(buttonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                buttonText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shared page state: holds the prescription and prescriber view models that
        /// InitializePickers, SetPrescriber and Validate read and write.
        /// </summary>
        private PrescriptionsSelectorViewModel prescriptionsSelectorViewModel;
        public PrescriptionsSelectorViewModel PrescriptionsSelectorViewModel
        {
            get => prescriptionsSelectorViewModel;
            set
            {
                if (Equals(prescriptionsSelectorViewModel, value))
                {
                    return;
                }

                prescriptionsSelectorViewModel = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Only the patient-list overload of Initialize sets this to true, and Validate then
        /// requires a selected patient.
        /// </summary>
        private bool canSelectPatient;
        public bool CanSelectPatient
        {
            get => canSelectPatient;
            private set
            {
                if (canSelectPatient == value)
                {
                    return;
                }

                canSelectPatient = value;
                RaisePropertyChanged();
            }
        }

        private List<PickerItem<Patient>> patients;
        public List<PickerItem<Patient>> Patients
        {
            get => patients;
            set
            {
                if (Equals(patients, value))
                {
                    return;
                }

                patients = value;
                RaisePropertyChanged();
            }
        }

        private PickerItem<Patient> selectedPatient;
        public PickerItem<Patient> SelectedPatient
        {
            get => selectedPatient;
            set
            {
                if (Equals(selectedPatient, value))
                {
                    return;
                }

                selectedPatient = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Records which Initialize overload ran. Validate reads it to skip the web call for
        /// NewPrescriptionFromSelector.
        /// </summary>
        private PrescriptionEditOrigin editOrigin;
        public PrescriptionEditOrigin EditOrigin
        {
            get => editOrigin;
            set
            {
                if (editOrigin == value)
                {
                    return;
                }

                editOrigin = value;
                RaisePropertyChanged();
            }
        }

        private List<NullablePickerItem<OriginePrescription>> originesPrescription;
        public List<NullablePickerItem<OriginePrescription>> OriginesPrescription
        {
            get => originesPrescription;
            set
            {
                if (Equals(originesPrescription, value))
                {
                    return;
                }

                originesPrescription = value;
                RaisePropertyChanged();
            }
        }

        private List<NullablePickerItem<LieuExecution>> lieuxExecution;
        public List<NullablePickerItem<LieuExecution>> LieuxExecution
        {
            get => lieuxExecution;
            set
            {
                if (Equals(lieuxExecution, value))
                {
                    return;
                }

                lieuxExecution = value;
                RaisePropertyChanged();
            }
        }

        private string prescriberName;
        public string PrescriberName
        {
            get => prescriberName;
            set
            {
                if (string.Equals(prescriberName, value, StringComparison.Ordinal))
                {
                    return;
                }

                prescriberName = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Messages from RGInformationPrestation.PrescriberValidation for the current prescriber.
        /// They are recomputed by SetPrescriber and by the selector overload of Initialize.
        /// </summary>
        private List<string> prescriberErrors;

        public List<string> PrescriberErrors
        {
            get => prescriberErrors;
            set
            {
                if (Equals(prescriberErrors, value))
                    return;

                prescriberErrors = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Loads a stored prescription by id, or starts a blank one when the id is 0 or the
        /// repository returns null. On later calls it only reloads the current prescriber, and does
        /// nothing if that prescriber's id is null or 0.
        /// </summary>
        public async Task Initialize(int prescriptionId)
        {
            if (_isLoaded)
            {
                var prescriberId = PrescriptionsSelectorViewModel.Prescriber?.Id;

                if (prescriberId == null || prescriberId == 0)
                {
                    return;
                }

                // The refresh is awaited first so that the lookup in SetPrescriber runs only after
                // it completes.
                await _prescriberRepository.Refresh(true);
                await SetPrescriber(prescriberId.Value);
                return;
            }

            _isLoaded = true;
            EditOrigin = PrescriptionEditOrigin.PrescriptionEdit;
            _prescriptionId = prescriptionId;
            PrescriptionsSelectorViewModel = new PrescriptionsSelectorViewModel();
            _isNewPrescription = prescriptionId == 0;
            // Id 0 skips the repository. A nonzero id that finds nothing also gives null and is
            // handled as a new prescription below.
            var model = _isNewPrescription ? null : await _prescriptionRepository.One(_prescriptionId);
            // The view model is built even from a null model, so InitializePickers has a
            // Prescription to read in both branches.
            PrescriptionsSelectorViewModel.Prescription = new PrescriptionViewModel(model);

            if (model == null)
            {
                Title = "Nouvelle ordonnance";
                // Needed for a nonzero id whose prescription was not found, where the earlier
                // assignment left the flag false.
                _isNewPrescription = true;
                ButtonText = "Créer";
                InitializePickers();
                return;
            }

            ButtonText = "Modifier";
            Title = model.Title ?? "Ordonnance";

            // A stored prescription without a prescriber keeps the empty PrescriberViewModel
            // created by the selector's constructor.
            if (model.PrescriberId != null)
            {
                await SetPrescriber(model.PrescriberId.Value);
            }

            InitializePickers();
        }

        /// <summary>
        /// Reuses a selector built elsewhere and marks its prescription as new. No repository is
        /// read, and Validate later returns true without a web call.
        /// </summary>
        public void Initialize(PrescriptionsSelectorViewModel model)
        {
            if (_isLoaded)
            {
                return;
            }

            _isLoaded = true;
            EditOrigin = PrescriptionEditOrigin.NewPrescriptionFromSelector;
            PrescriptionsSelectorViewModel = model;
            PrescriptionsSelectorViewModel.IsNewPrescription = true;
            ButtonText = "Valider";
            Title = PrescriptionsSelectorViewModel.Prescription?.Title ?? "Ordonnance";

            var prescriber = PrescriptionsSelectorViewModel.Prescriber;

            if (prescriber != null)
            {
                // A prescriber Id of 0 means it has not been stored yet, so it is flagged as new.
                PrescriptionsSelectorViewModel.IsNewPrescriber = prescriber.Id == 0;
                // Trim drops the padding space when one name part is empty, so a last name with an
                // empty first name gives just the last name.
                PrescriberName = $"{prescriber.LastName} {prescriber.FirstName}".Trim();
                PrescriberErrors = RGInformationPrestation.PrescriberValidation(prescriber.Prescriber);
            }

            InitializePickers();
        }

        /// <summary>
        /// Starts a blank prescription for billing, where the user must pick its patient from the
        /// given list. The list must not be null.
        /// </summary>
        public void Initialize(List<Patient> patients)
        {
            if (_isLoaded)
            {
                return;
            }

            EditOrigin = PrescriptionEditOrigin.NewPrescriptionToBill;
            _isLoaded = true;
            PrescriptionsSelectorViewModel = new PrescriptionsSelectorViewModel
            {
                IsNewPrescription = true
            };
            ButtonText = "Valider";
            CanSelectPatient = true;

            // Sorted by last name, then first name, and each entry is labelled as last name,
            // space, first name.
            Patients = patients
                .OrderBy(x => x.LastName)
                .ThenBy(x => x.FirstName)
                .Select(x => new PickerItem<Patient>(x, x.LastName + " " + x.FirstName))
                .ToList();

            // Preselects the first patient. An empty list leaves SelectedPatient null, which
            // Validate then rejects with an error message.
            SelectedPatient = Patients.FirstOrDefault();
            InitializePickers();
        }

        /// <summary>
        /// Builds both enum pickers, each including a null entry. It then selects the entries whose
        /// keys match the Place and OriginePrescription values stored on the prescription.
        /// </summary>
        private void InitializePickers()
        {
            // Ensures a prescriber view model exists for the page to bind to.
            if (PrescriptionsSelectorViewModel.Prescriber == null)
            {
                PrescriptionsSelectorViewModel.Prescriber = new PrescriberViewModel();
            }

            var prescriptionVm = PrescriptionsSelectorViewModel.Prescription;
            OriginesPrescription = EnumExtensions.ToListPickerWithNullable<OriginePrescription>();

            LieuxExecution = EnumExtensions.ToListPickerWithNullable<LieuExecution>();
            // When no entry's key matches, FirstOrDefault leaves the selection null.
            prescriptionVm.Place = LieuxExecution.FirstOrDefault(x => x.Key == prescriptionVm.Prescription.Place);
            prescriptionVm.OriginePrescription = OriginesPrescription.FirstOrDefault(x => x.Key == prescriptionVm.Prescription.OriginePrescription);
        }

        /// <summary>
        /// Switches the selector to entering a new prescriber without clearing the current
        /// Prescriber view model.
        /// </summary>
        public void DefineNewPrescriber()
        {
            PrescriptionsSelectorViewModel.IsPrescriberDefined = true;
            PrescriptionsSelectorViewModel.IsNewPrescriber = true;
        }

        /// <summary>
        /// Resets only the prescriber side: an empty view model and both prescriber flags cleared.
        /// SelectedPatient is not touched.
        /// </summary>
        public void CancelPatientSelection()
        {
            PrescriptionsSelectorViewModel.Prescriber = new PrescriberViewModel();
            PrescriptionsSelectorViewModel.IsPrescriberDefined = false;
            PrescriptionsSelectorViewModel.IsNewPrescriber = false;
        }

        /// <summary>
        /// Loads a prescriber by id. A null result still replaces Prescriber with a view model
        /// built from null, but leaves PrescriberName and PrescriberErrors unchanged.
        /// </summary>
        private async Task SetPrescriber(int prescriberId)
        {
            var prescriber = await _prescriberRepository.One(prescriberId);
            PrescriptionsSelectorViewModel.Prescriber = new PrescriberViewModel(prescriber);

            if (prescriber != null)
            {
                // Calls the public overload, which builds the PrescriberViewModel again through
                // the selector and recomputes the name and errors.
                SetPrescriber(prescriber);
            }
        }

        /// <summary>
        /// Makes the given prescriber current on the shared selector. It then recomputes the
        /// displayed name and the validation messages from the resulting view model.
        /// </summary>
        public void SetPrescriber(Prescriber prescriber)
        {
            PrescriptionsSelectorViewModel.SetPrescriber(prescriber);

            var viewModel = PrescriptionsSelectorViewModel.Prescriber;
            PrescriberName = $"{viewModel?.LastName} {viewModel?.FirstName}".Trim();
            PrescriberErrors = RGInformationPrestation.PrescriberValidation(viewModel?.Prescriber);
        }

        /// <summary>
        /// Returns true on success. IsBusy is set for the whole call and cleared in finally on
        /// every return and on any exception.
        /// </summary>
        public async Task<bool> Validate()
        {
            try
            {
                IsBusy = true;

                // Nothing is sent for this origin. The selector passed to Initialize was edited in
                // place, so its caller already holds the changes.
                if (EditOrigin == PrescriptionEditOrigin.NewPrescriptionFromSelector)
                {
                    return true;
                }

                var webservice = MobileUnity.Resolve<IPrescriptionWebService>();

                // The request is built from the shared selector and tagged as
                // PrescriptionVersion.V1.
                var model = new PrescriptionModel(PrescriptionsSelectorViewModel)
                {
                    PrescriptionVersion = PrescriptionVersion.V1
                };

                if (CanSelectPatient)
                {
                    // A missing selection, or an empty patient list, stops here with an error
                    // message and nothing is sent.
                    if (SelectedPatient?.Key == null)
                    {
                        MessageBox.SetMessage(MessageType.Error, "Veuillez choisir un patient.");
                        return false;
                    }

                    model.Prescription.PatientId = SelectedPatient.Key.Id;
                }

                // Edit gives no result value, and its outcome is read from IsSuccess on the
                // service. On failure, the service itself is handed to MessageBox to show its
                // message.
                await webservice.Edit(model);

                if (webservice.IsSuccess)
                {
                    return true;
                }

                MessageBox.SetMessage(webservice);
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
