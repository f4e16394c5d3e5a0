/*
 * Holds the editable state of one appointment booking as a bindable object whose JSON form uses
 * the short keys set by JsonProperty. Each setter returns early on an equal value; otherwise it
 * stores the value and calls RaisePropertyChanged with the property's name. The constructor taking
 * an Appointment seeds day, hour and duration from it and records the starting length. NewDuration
 * compares against that length to drive ShowDeleteSlots. ConsolidateBeforeSending clears the
 * confirmation and message flags for a new patient and changes nothing otherwise.
 */
using Mobile.Core.Views;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Api.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Api.Appointments
{
    /// <summary>
    /// Renaming a C# property keeps the JSON wire format, but changing a JsonProperty key changes
    /// it. Keys must stay distinct within the class.
    /// </summary>
    public class EditRdvModel : PropertyNotification, INotifyFreeSlot, IAppointmentPrescriptionsEdit
    {
        /// <summary>
        /// Length in minutes at construction. It is readonly, so only the Appointment constructor
        /// sets it, and it stays 0 after the parameterless one.
        /// </summary>
        private readonly int _initialDuration;
        private int _newDuration;
        private Appointment _appointment;
        private int? _patientId;
        private string _lastName;
        private string _firstName;
        private string _description;
        private bool _isNewPatient;
        private bool _isRdvConfirmed;
        private PhoneNumber _phoneNumber;
        private DateTime _day;
        private string _hour;
        private int _duration;
        private bool _createNewSlot;
        private bool _isAtHome;
        private bool _block;
        private bool _sendMail;
        private bool _sendSms;
        private bool _handleAssets;
        private AppointmentAction _action;
        private string _email;
        private bool _isRecurring;
        /// <summary>
        /// Field initializers run before either constructor body, so RecurrenceCount starts at 1
        /// and both swap flags start true in every instance.
        /// </summary>
        private int _recurrenceCount = 1;
        private IList<AppointmentCheckDTO> _recurrenceCheck;
        private bool _swapeMove = true;
        private bool _swapePatientRecurrences = true;
        private bool _moveEveryNextAppointmentsAtDate;
        private IList<AppointmentMoveCheckDTO> _moveCheck;
        private bool _handleMotives;
        private List<AssetSelectionApi> _assets;
        private List<MotiveSelectionApi> _motives;
        private bool _deleteSlots;
        private bool _notifyQueue;
        private NotificationDelay _queueDelay;
        private bool _notifyAlert;
        private NotificationDelay _alertDelay;
        private bool _notifyOffice;
        private string _address;
        private string _city;
        private string _zipcode;
        private int[] _icons;
        private DateTime? _birthDate;
        private Prescription _prescription;
        private bool _isNewPrescription;
        private List<int> _prescriptionIds;
        private bool _isNewPrescriber;
        private Prescriber _prescriber;
        private int _prescriberId;
        private bool _handlePrescription;
        private List<PrescriptionBooking> _prescriptions;
        /// <summary>
        /// Kept in step by NewDuration's setter and left out of JSON.
        /// </summary>
        private bool _showDeleteSlots;

        /// <summary>
        /// Leaves Appointment and Prescription null and _initialDuration at 0, so any positive
        /// NewDuration turns ShowDeleteSlots on. Newtonsoft.Json uses a public parameterless
        /// constructor like this one when deserializing.
        /// </summary>
        public EditRdvModel()
        {
        }

        /// <summary>
        /// Copies schedule data from an existing appointment and marks the booking confirmed. The
        /// appointment must not be null, because its dates are read right after it is stored.
        /// </summary>
        public EditRdvModel(Appointment appointment)
        {
            Appointment = appointment;
            IsRdvConfirmed = true;
            Day = appointment.StartDateTime.Date;
            // Uses 24-hour hours and minutes, so a 14:05 start gives "14:05"; seconds are dropped.
            Hour = appointment.StartDateTime.ToString("HH:mm");
            // The int cast truncates to whole minutes: 09:00 to 09:45 gives 45, and 30.5 minutes
            // gives 30. This must be set before NewDuration below, because NewDuration's setter
            // compares against it.
            _initialDuration = (int)(appointment.EndDateTime - appointment.StartDateTime).TotalMinutes;
            // Assignment runs right to left, so Duration and then NewDuration receive the same
            // value. Because NewDuration equals _initialDuration, ShowDeleteSlots ends false; with
            // a 0 length the setter returns early and the flag keeps its default false.
            NewDuration = Duration = _initialDuration;
            // Only this constructor turns DeleteSlots on; the parameterless one leaves it false.
            DeleteSlots = true;
            // Gives Prescription a fresh instance, whereas the parameterless constructor leaves it
            // null.
            Prescription = new Prescription();
        }

        /// <summary>
        /// Reference-typed properties are compared with static object.Equals, so the type's own
        /// Equals override, if any, decides whether a change is raised.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public Appointment Appointment
        {
            get => _appointment; set
            {
                if (Equals(_appointment, value))
                    return;
                _appointment = value;
                RaisePropertyChanged(nameof(Appointment));
            }
        }

        /// <summary>
        /// The lifted == treats null to null as no change, while null to a number raises a
        /// notification.
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        public int? PatientId { get => _patientId; set { if (_patientId == value) return; _patientId = value; RaisePropertyChanged(nameof(PatientId)); } }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive, so a change of letter case alone still
        /// raises a notification; two nulls count as equal.
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public string LastName { get => _lastName; set { if (string.Equals(_lastName, value)) return; _lastName = value; RaisePropertyChanged(nameof(LastName)); } }

        [JsonProperty(PropertyName = "d")]
        public string FirstName { get => _firstName; set { if (string.Equals(_firstName, value)) return; _firstName = value; RaisePropertyChanged(nameof(FirstName)); } }

        [JsonProperty(PropertyName = "e")]
        public string Description { get => _description; set { if (string.Equals(_description, value)) return; _description = value; RaisePropertyChanged(nameof(Description)); } }

        /// <summary>
        /// Setting this has no side effect of its own; it matters only when
        /// ConsolidateBeforeSending runs.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public bool IsNewPatient { get => _isNewPatient; set { if (_isNewPatient == value) return; _isNewPatient = value; RaisePropertyChanged(nameof(IsNewPatient)); } }

        [JsonProperty(PropertyName = "g")]
        public bool IsRdvConfirmed { get => _isRdvConfirmed; set { if (_isRdvConfirmed == value) return; _isRdvConfirmed = value; RaisePropertyChanged(nameof(IsRdvConfirmed)); } }

        [JsonProperty(PropertyName = "h")]
        public PhoneNumber PhoneNumber
        {
            get => _phoneNumber; set
            {
                if (Equals(_phoneNumber, value))
                    return;
                _phoneNumber = value;
                RaisePropertyChanged(nameof(PhoneNumber));
            }
        }

        /// <summary>
        /// Equals boxes both DateTime values and compares their ticks, so a different time on the
        /// same date counts as a change.
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public DateTime Day { get => _day; set { if (Equals(_day, value)) return; _day = value; RaisePropertyChanged(nameof(Day)); } }

        /// <summary>
        /// Holds free text; the Appointment constructor fills it in "HH:mm" form, but nothing here
        /// parses or checks it.
        /// </summary>
        [JsonProperty(PropertyName = "j")]
        public string Hour { get => _hour; set { if (string.Equals(_hour, value)) return; _hour = value; RaisePropertyChanged(nameof(Hour)); } }

        /// <summary>
        /// Changing Duration does not touch ShowDeleteSlots; only NewDuration does.
        /// </summary>
        [JsonProperty(PropertyName = "k")]
        public int Duration { get => _duration; set { if (_duration == value) return; _duration = value; RaisePropertyChanged(nameof(Duration)); } }

        [JsonProperty(PropertyName = "l")]
        public bool CreateNewSlot { get => _createNewSlot; set { if (_createNewSlot == value) return; _createNewSlot = value; RaisePropertyChanged(nameof(CreateNewSlot)); } }

        [JsonProperty(PropertyName = "m")]
        public bool IsAtHome { get => _isAtHome; set { if (_isAtHome == value) return; _isAtHome = value; RaisePropertyChanged(nameof(IsAtHome)); } }

        [JsonProperty(PropertyName = "n")]
        public bool Block { get => _block; set { if (_block == value) return; _block = value; RaisePropertyChanged(nameof(Block)); } }

        [JsonProperty(PropertyName = "o")]
        public bool SendMail { get => _sendMail; set { if (_sendMail == value) return; _sendMail = value; RaisePropertyChanged(nameof(SendMail)); } }

        [JsonProperty(PropertyName = "p")]
        public bool SendSms { get => _sendSms; set { if (_sendSms == value) return; _sendSms = value; RaisePropertyChanged(nameof(SendSms)); } }

        [JsonProperty(PropertyName = "q")]
        public bool HandleAssets { get => _handleAssets; set { if (_handleAssets == value) return; _handleAssets = value; RaisePropertyChanged(nameof(HandleAssets)); } }

        [JsonProperty(PropertyName = "r")]
        public AppointmentAction Action
        {
            get => _action; set
            {
                if (_action == value)
                    return;
                _action = value;
                RaisePropertyChanged(nameof(Action));
            }
        }

        [JsonProperty(PropertyName = "s")]
        public string Email { get => _email; set { if (string.Equals(_email, value)) return; _email = value; RaisePropertyChanged(nameof(Email)); } }

        [JsonProperty(PropertyName = "t")]
        public bool IsRecurring { get => _isRecurring; set { if (_isRecurring == value) return; _isRecurring = value; RaisePropertyChanged(nameof(IsRecurring)); } }

        /// <summary>
        /// The setter accepts any int, including 0 or negative values.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public int RecurrenceCount { get => _recurrenceCount; set { if (_recurrenceCount == value) return; _recurrenceCount = value; RaisePropertyChanged(nameof(RecurrenceCount)); } }

        /// <summary>
        /// Equals on a list compares references, so adding or removing items in the current list
        /// raises nothing. Only assigning another instance does, and MoveCheck, Assets, Motives,
        /// PrescriptionIds and Prescriptions behave the same way.
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public IList<AppointmentCheckDTO> RecurrenceCheck
        {
            get => _recurrenceCheck; set
            {
                if (Equals(_recurrenceCheck, value))
                    return;
                _recurrenceCheck = value;
                RaisePropertyChanged(nameof(RecurrenceCheck));
            }
        }

        [JsonProperty(PropertyName = "w")]
        public bool SwapeMove { get => _swapeMove; set { if (_swapeMove == value) return; _swapeMove = value; RaisePropertyChanged(nameof(SwapeMove)); } }

        [JsonProperty(PropertyName = "x")]
        public bool SwapePatientRecurrences { get => _swapePatientRecurrences; set { if (_swapePatientRecurrences == value) return; _swapePatientRecurrences = value; RaisePropertyChanged(nameof(SwapePatientRecurrences)); } }

        [JsonProperty(PropertyName = "y")]
        public bool MoveEveryNextAppointmentsAtDate { get => _moveEveryNextAppointmentsAtDate; set { if (_moveEveryNextAppointmentsAtDate == value) return; _moveEveryNextAppointmentsAtDate = value; RaisePropertyChanged(nameof(MoveEveryNextAppointmentsAtDate)); } }

        [JsonProperty(PropertyName = "z")]
        public IList<AppointmentMoveCheckDTO> MoveCheck { get => _moveCheck; set { if (Equals(_moveCheck, value)) return; _moveCheck = value; RaisePropertyChanged(nameof(MoveCheck)); } }

        [JsonProperty(PropertyName = "a3")]
        public bool HandleMotives { get => _handleMotives; set { if (_handleMotives == value) return; _handleMotives = value; RaisePropertyChanged(nameof(HandleMotives)); } }

        [JsonProperty(PropertyName = "a4")]
        public List<AssetSelectionApi> Assets { get => _assets; set { if (Equals(_assets, value)) return; _assets = value; RaisePropertyChanged(nameof(Assets)); } }

        [JsonProperty(PropertyName = "a5")]
        public List<MotiveSelectionApi> Motives { get => _motives; set { if (Equals(_motives, value)) return; _motives = value; RaisePropertyChanged(nameof(Motives)); } }

        [JsonProperty(PropertyName = "a6")]
        public bool DeleteSlots { get => _deleteSlots; set { if (_deleteSlots == value) return; _deleteSlots = value; RaisePropertyChanged(nameof(DeleteSlots)); } }

        /// <summary>
        /// Proposed length in minutes, compared against the length recorded at construction.
        /// </summary>
        [JsonProperty(PropertyName = "a7")]
        public int NewDuration
        {
            get => _newDuration; set
            {
                if (_newDuration == value)
                    return;
                _newDuration = value;
                RaisePropertyChanged(nameof(NewDuration));
                // This is recomputed after the NewDuration notification. For example, with an
                // initial length of 30, a new length of 45 gives true, while 30 or 20 gives false.
                // ShowDeleteSlots raises its own notification only when the flag flips.
                ShowDeleteSlots = value > _initialDuration;
            }
        }

        [JsonProperty(PropertyName = "b7")]
        public bool NotifyQueue { get => _notifyQueue; set { if (_notifyQueue == value) return; _notifyQueue = value; RaisePropertyChanged(nameof(NotifyQueue)); } }

        /// <summary>
        /// QueueDelay and AlertDelay are stored independently of NotifyQueue and NotifyAlert;
        /// nothing here clears a delay when its flag is off.
        /// </summary>
        [JsonProperty(PropertyName = "c3")]
        public NotificationDelay QueueDelay
        {
            get => _queueDelay; set
            {
                if (_queueDelay == value)
                    return;
                _queueDelay = value;
                RaisePropertyChanged(nameof(QueueDelay));
            }
        }

        [JsonProperty(PropertyName = "b8")]
        public bool NotifyAlert { get => _notifyAlert; set { if (_notifyAlert == value) return; _notifyAlert = value; RaisePropertyChanged(nameof(NotifyAlert)); } }

        [JsonProperty(PropertyName = "c4")]
        public NotificationDelay AlertDelay
        {
            get => _alertDelay; set
            {
                if (_alertDelay == value)
                    return;
                _alertDelay = value;
                RaisePropertyChanged(nameof(AlertDelay));
            }
        }

        [JsonProperty(PropertyName = "b9")]
        public bool NotifyOffice { get => _notifyOffice; set { if (_notifyOffice == value) return; _notifyOffice = value; RaisePropertyChanged(nameof(NotifyOffice)); } }

        [JsonProperty(PropertyName = "b0")]
        public string Address { get => _address; set { if (string.Equals(_address, value)) return; _address = value; RaisePropertyChanged(nameof(Address)); } }

        [JsonProperty(PropertyName = "c1")]
        public string City { get => _city; set { if (string.Equals(_city, value)) return; _city = value; RaisePropertyChanged(nameof(City)); } }

        [JsonProperty(PropertyName = "c2")]
        public string Zipcode { get => _zipcode; set { if (string.Equals(_zipcode, value)) return; _zipcode = value; RaisePropertyChanged(nameof(Zipcode)); } }

        /// <summary>
        /// Arrays also compare by reference, so changing an element in place raises nothing.
        /// </summary>
        [JsonProperty(PropertyName = "c5")]
        public int[] Icons { get => _icons; set { if (Equals(_icons, value)) return; _icons = value; RaisePropertyChanged(nameof(Icons)); } }

        /// <summary>
        /// Two nulls are equal, while null against a date counts as a change.
        /// </summary>
        [JsonProperty(PropertyName = "c6")]
        public DateTime? BirthDate { get => _birthDate; set { if (Equals(_birthDate, value)) return; _birthDate = value; RaisePropertyChanged(nameof(BirthDate)); } }

        [JsonProperty(PropertyName = "c7")]
        public Prescription Prescription
        {
            get => _prescription; set
            {
                if (Equals(_prescription, value))
                    return;
                _prescription = value;
                RaisePropertyChanged(nameof(Prescription));
            }
        }

        [JsonProperty(PropertyName = "c8")]
        public bool IsNewPrescription { get => _isNewPrescription; set { if (_isNewPrescription == value) return; _isNewPrescription = value; RaisePropertyChanged(nameof(IsNewPrescription)); } }

        [JsonProperty(PropertyName = "c9")]
        public List<int> PrescriptionIds { get => _prescriptionIds; set { if (Equals(_prescriptionIds, value)) return; _prescriptionIds = value; RaisePropertyChanged(nameof(PrescriptionIds)); } }

        [JsonProperty(PropertyName = "c0")]
        public bool IsNewPrescriber { get => _isNewPrescriber; set { if (_isNewPrescriber == value) return; _isNewPrescriber = value; RaisePropertyChanged(nameof(IsNewPrescriber)); } }

        [JsonProperty(PropertyName = "d1")]
        public Prescriber Prescriber
        {
            get => _prescriber; set
            {
                if (Equals(_prescriber, value))
                    return;
                _prescriber = value;
                RaisePropertyChanged(nameof(Prescriber));
            }
        }

        /// <summary>
        /// PrescriberId and Prescriber are stored separately; setting one never updates the other.
        /// </summary>
        [JsonProperty(PropertyName = "d2")]
        public int PrescriberId { get => _prescriberId; set { if (_prescriberId == value) return; _prescriberId = value; RaisePropertyChanged(nameof(PrescriberId)); } }

        [JsonProperty(PropertyName = "d3")]
        public bool HandlePrescription { get => _handlePrescription; set { if (_handlePrescription == value) return; _handlePrescription = value; RaisePropertyChanged(nameof(HandlePrescription)); } }

        [JsonProperty(PropertyName = "d4")]
        public List<PrescriptionBooking> Prescriptions
        {
            get => _prescriptions; set
            {
                if (Equals(_prescriptions, value))
                    return;
                _prescriptions = value;
                RaisePropertyChanged(nameof(Prescriptions));
            }
        }

        /// <summary>
        /// Left out of JSON, so after deserialization it is false until NewDuration changes. It is
        /// also publicly settable, and a direct write holds until NewDuration's next change.
        /// </summary>
        [JsonIgnore]
        public bool ShowDeleteSlots { get => _showDeleteSlots; set { if (_showDeleteSlots == value) return; _showDeleteSlots = value; RaisePropertyChanged(nameof(ShowDeleteSlots)); } }

        /// <summary>
        /// Does nothing unless IsNewPatient is true; in that case it needs a non-null Appointment
        /// and clears CanPatientConfirm, SendMail and SendSms. The rule applies only while this
        /// runs. Setting IsNewPatient later, or turning SendSms back on, is not blocked, so it
        /// belongs after the last edit.
        /// </summary>
        public void ConsolidateBeforeSending()
        {
            if (!IsNewPatient)
                return;
            // Writes through to the shared Appointment instance, so anyone holding that object
            // sees the change; no RaisePropertyChanged call in this class covers it.
            Appointment.CanPatientConfirm = false;
            // These setters raise a notification only if the flag was true.
            SendMail = false;
            SendSms = false;
        }
    }
}
