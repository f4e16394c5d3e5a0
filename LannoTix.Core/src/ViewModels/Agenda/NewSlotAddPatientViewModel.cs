/*
 * Drives the form that adds an agenda slot, either a personal entry that needs only a subject or
 * one tied to a patient who is selected or typed in. It extends NewSlotViewModel, whose Date,
 * Time, Duration and UserId feed both the recurrence check and the submission. Initialize sets
 * privacy and the title, then hands off to InitializeProperties. DefineNewPatient, SetPatient and
 * CancelPatientSelection keep IsPatientDefined, IsNewPatient and the prescription selector
 * consistent. AddPatient validates the form, builds a NewSlotModel from this instance plus the
 * selected prescriptions, and posts it.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Api.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Prescriptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Core.ViewModels.Agenda
{
    public class NewSlotAddPatientViewModel: NewSlotViewModel
    {
        #region Fields

        /// <summary>
        /// Resolved when the instance is created; SetPatient uses it to load the chosen patient's
        /// prescriptions.
        /// </summary>
        private readonly PrescriptionRepository _prescriptionRepository = MobileUnity.Resolve<PrescriptionRepository>();

        #endregion

        #region Properties

        /// <summary>
        /// True once a patient is chosen or a new one is started; AddPatient rejects a non-private
        /// slot without it.
        /// </summary>
        private bool _isPatientDefined;
        private Patient _selectedPatient;
        private string _patientName;
        /// <summary>
        /// Separates a typed-in patient, which needs LastName, from an existing one, which needs
        /// SelectedPatient.
        /// </summary>
        private bool _isNewPatient;
        private string _lastName;
        private string _firstName;
        private string _address;
        private string _city;
        private string _zipcode;
        private string _phone;
        private string _mail;
        private DateTime? _birthDate;
        private int[] _icons;
        private string _subject;
        /// <summary>
        /// Summary of the last recurrence check; CheckAppointments clears it at the start of every
        /// call.
        /// </summary>
        private string _checkMessage;
        private string _description;
        private bool _isPrivate;
        private bool _isRdvConfirmed;
        private bool _isRecurring;
        private bool _canPatientConfirm;
        private bool _sendMail;
        private bool _sendSms;
        private int _recurrenceCount;
        /// <summary>
        /// Results of the last successful recurrence check; a failed or skipped check leaves the
        /// previous value.
        /// </summary>
        private IList<AppointmentCheckDTO> _checkDtos;
        private string _title;
        /// <summary>
        /// Assigned only in the constructor, so the patient methods can dereference it without a
        /// null check.
        /// </summary>
        private PrescriptionsSelectorViewModel _prescriptionsSelectorViewModel;

        public bool IsPatientDefined
        {
            get { return _isPatientDefined; }
            set
            {
                if (_isPatientDefined == value)
                    return;
                _isPatientDefined = value;
                RaisePropertyChanged();
            }
        }

        public Patient SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                if (Equals(_selectedPatient, value))
                    return;
                _selectedPatient = value;
                RaisePropertyChanged();
            }
        }

        public string PatientName
        {
            get { return _patientName; }
            set
            {
                if (string.Equals(_patientName, value, StringComparison.Ordinal))
                    return;
                _patientName = value;
                RaisePropertyChanged();
            }
        }

        public bool IsNewPatient
        {
            get { return _isNewPatient; }
            set
            {
                if (_isNewPatient == value)
                    return;
                _isNewPatient = value;
                RaisePropertyChanged();
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                    return;
                _lastName = value;
                RaisePropertyChanged();
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                    return;
                _firstName = value;
                RaisePropertyChanged();
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal))
                    return;
                _address = value;
                RaisePropertyChanged();
            }
        }

        public string City
        {
            get { return _city; }
            set
            {
                if (string.Equals(_city, value, StringComparison.Ordinal))
                    return;
                _city = value;
                RaisePropertyChanged();
            }
        }

        public string Zipcode
        {
            get { return _zipcode; }
            set
            {
                if (string.Equals(_zipcode, value, StringComparison.Ordinal))
                    return;
                _zipcode = value;
                RaisePropertyChanged();
            }
        }

        public string Phone
        {
            get { return _phone; }
            set
            {
                if (string.Equals(_phone, value, StringComparison.Ordinal))
                    return;
                _phone = value;
                RaisePropertyChanged();
            }
        }

        public string Mail
        {
            get { return _mail; }
            set
            {
                if (string.Equals(_mail, value, StringComparison.Ordinal))
                    return;
                _mail = value;
                RaisePropertyChanged();
            }
        }

        public DateTime? BirthDate
        {
            get { return _birthDate; }
            set
            {
                if (Equals(_birthDate, value))
                    return;
                _birthDate = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Equals on arrays compares references, so assigning a new array with the same contents
        /// still raises a change.
        /// </summary>
        public int[] Icons
        {
            get { return _icons; }
            set
            {
                if (Equals(_icons, value))
                    return;
                _icons = value;
                RaisePropertyChanged();
            }
        }

        public string Subject
        {
            get { return _subject; }
            set
            {
                if (string.Equals(_subject, value, StringComparison.Ordinal))
                    return;
                _subject = value;
                RaisePropertyChanged();
            }
        }

        public string CheckMessage
        {
            get { return _checkMessage; }
            set
            {
                if (string.Equals(_checkMessage, value, StringComparison.Ordinal))
                    return;
                _checkMessage = value;
                RaisePropertyChanged();
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPrivate
        {
            get { return _isPrivate; }
            set
            {
                if (_isPrivate == value)
                    return;
                _isPrivate = value;
                RaisePropertyChanged();
            }
        }

        public bool IsRdvConfirmed
        {
            get { return _isRdvConfirmed; }
            set
            {
                if (_isRdvConfirmed == value)
                    return;
                _isRdvConfirmed = value;
                RaisePropertyChanged();
            }
        }

        public bool IsRecurring
        {
            get { return _isRecurring; }
            set
            {
                if (_isRecurring == value)
                    return;
                _isRecurring = value;
                RaisePropertyChanged();
            }
        }

        public bool CanPatientConfirm
        {
            get { return _canPatientConfirm; }
            set
            {
                if (_canPatientConfirm == value)
                    return;
                _canPatientConfirm = value;
                RaisePropertyChanged();
            }
        }

        public bool SendMail
        {
            get { return _sendMail; }
            set
            {
                if (_sendMail == value)
                    return;
                _sendMail = value;
                RaisePropertyChanged();
            }
        }

        public bool SendSms
        {
            get { return _sendSms; }
            set
            {
                if (_sendSms == value)
                    return;
                _sendSms = value;
                RaisePropertyChanged();
            }
        }

        public int RecurrenceCount
        {
            get { return _recurrenceCount; }
            set
            {
                if (_recurrenceCount == value)
                    return;
                _recurrenceCount = value;
                RaisePropertyChanged();
            }
        }

        public IList<AppointmentCheckDTO> AppointmentCheckDtos
        {
            get { return _checkDtos; }
            set
            {
                if (Equals(_checkDtos, value))
                    return;
                _checkDtos = value;
                RaisePropertyChanged();
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                RaisePropertyChanged();
            }
        }

        public PrescriptionsSelectorViewModel PrescriptionsSelectorViewModel
        {
            get => _prescriptionsSelectorViewModel;
            private set 
            { 
                if (Equals(_prescriptionsSelectorViewModel, value))
                    return;

                _prescriptionsSelectorViewModel = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Life Cycle

        /// <summary>
        /// New slots start as confirmed appointments.
        /// </summary>
        public NewSlotAddPatientViewModel()
        {
            IsRdvConfirmed = true;
            PrescriptionsSelectorViewModel = new PrescriptionsSelectorViewModel();
        }


        #endregion

        #region Methods

        /// <summary>
        /// IsPrivate is set before the title is chosen from it. IsBusy is cleared in finally even
        /// when InitializeProperties throws.
        /// </summary>
        public async Task Initialize(DateTime date, bool isPrivate, string userId)
        {
            IsPrivate = isPrivate;

            try
            {
                Title = IsPrivate ? "Nouveau rendez-vous personnel" : "Ajouter un patient";

                await InitializeProperties(date, userId);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Keeps any SelectedPatient and PatientName; only the prescription list is cleared.
        /// </summary>
        public void DefineNewPatient()
        {
            IsPatientDefined = true;
            IsNewPatient = true;
            PrescriptionsSelectorViewModel.Prescriptions = null;
        }

        /// <summary>
        /// Returns the form to the no-patient state that AddPatient rejects for non-private slots.
        /// </summary>
        public void CancelPatientSelection()
        {
            PatientName = string.Empty;
            SelectedPatient = null;
            IsPatientDefined = false;
            IsNewPatient = false;
            PrescriptionsSelectorViewModel.Prescriptions = null;
        }

        /// <summary>
        /// The patient must not be null. PatientName is the last name then the first name, so "X"
        /// and "Y" give "X Y". The flags are set before the prescriptions are awaited, so the
        /// patient appears before its prescriptions arrive.
        /// </summary>
        public async Task SetPatient(Patient patient)
        {
            IsPatientDefined = true;
            SelectedPatient = patient;
            PatientName = patient.LastName + " " + patient.FirstName;
            IsNewPatient = false;

            PrescriptionsSelectorViewModel.Prescriptions = await _prescriptionRepository.AllForPatient(patient.Id);
        }

        /// <summary>
        /// Runs only for recurring slots while connected. CheckMessage is cleared first, so a stale
        /// summary disappears even when the check is skipped.
        /// </summary>
        public async Task CheckAppointments()
        {
            CheckMessage = null;

            if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
                return;

            if (!IsRecurring)
                return;

            IAppointmentWebService appointmentApi = MobileUnity.Resolve<IAppointmentWebService>();

            // Combines the slot day with its time of day to get the first occurrence that is
            // checked.
            var dateTime = Date.Add(Time);

            var response = await appointmentApi.CheckAppointment(dateTime, Duration, RecurrenceCount, UserId);

            if (appointmentApi.IsSuccess)
            {
                // recurrency check
                AppointmentCheckDtos = response.Results?.ToArray();

                // decorate message
                CheckMessage = "Jusqu'au " + response.EndDate;
                // Zero conflicts leave only the end-date text; one conflict adds the singular
                // suffix, and three add " : 3 conflits".
                var nbConflicts = response.NbConflicts;

                if (nbConflicts == 1)
                    CheckMessage += " : 1 conflit";
                else if (nbConflicts > 1)
                    CheckMessage += $" : {nbConflicts} conflits";
            }
            else
            {
                // AppointmentCheckDtos keeps its previous value on failure.
                CheckMessage = "L'application n'a pas pu vérifier les rendez-vous.";
            }
        }

        /// <summary>
        /// Validation runs in this order: a private slot needs Subject; any other slot needs a
        /// defined patient, plus LastName when new or SelectedPatient when existing. Connectivity
        /// and the busy check come next. Returns true only on service success.
        /// </summary>
        public async Task<bool> AddPatient()
        {
            // check fields
            if (IsPrivate)
            {
                if (string.IsNullOrEmpty(Subject))
                {
                    MessageBox.SetMessage(MessageType.Warning, "Veuillez ajouter un sujet.");
                    return false;
                }
            }
            else
            {
                if (!IsPatientDefined)
                {
                    MessageBox.SetMessage(MessageType.Warning, "Veuillez ajouter un patient.");
                    return false;
                }

                if (IsNewPatient && string.IsNullOrEmpty(LastName))
                {
                    MessageBox.SetMessage(MessageType.Warning, "Veuillez saisir le nom de votre patient.");
                    return false;
                }

                if (!IsNewPatient && SelectedPatient == null)
                {
                    MessageBox.SetMessage(MessageType.Warning, "Veuillez sélectionner un patient.");
                    return false;
                }
            }

            if (!IsConnected)
            {
                MessageBox.SetMessage(MessageType.NoInternet, "Connectez vous à internet pour assigner votre semaine.");
                return false;
            }

            // Prevents a double submission while another operation holds IsBusy.
            if (IsBusy)
                return false;

            // The model and prescription copy are built before IsBusy is set, so an exception here
            // is not covered by the finally below.
            var model = new NewSlotModel(this);
            PrescriptionsSelectorViewModel.CopyTo(model);

            try
            {
                IsBusy = true;

                IAgendaService agendaService = MobileUnity.Resolve<IAgendaService>();

                bool createSync = false;
                // The physician id is attached, and sync creation requested, only when office sync
                // is on and UserId is not empty.
                if (UserSettings.Current.SyncOffice && !string.IsNullOrEmpty(UserId))
                {
                    createSync = true;
                    model.PhysicianId = UserId;
                }

                await agendaService.NewSlot(model, createSync);

                if (agendaService.IsSuccess)
                {
                    return true;
                }
                
                MessageBox.SetMessage(agendaService);

                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns false and leaves Duration unchanged when the motive does not use a duration or
        /// its duration is zero or negative. For example, a duration of 30 sets Duration to 30 and
        /// returns true.
        /// </summary>
        public bool SelectMotive(Motive motive)
        {
            if (!motive.UseDuration || motive.Duration <= 0)
                return false;

            Duration = motive.Duration;

            return true;
        }

        #endregion
    }
}
