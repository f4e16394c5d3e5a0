/*
 * Holds the data for booking one or more appointments for a single patient. It is serialized with
 * Newtonsoft.Json under short keys, a through z and then a0 and a1, and notifies bound views of
 * changes. Every setter compares the incoming value with its backing field and returns early when
 * they are equal. Otherwise it stores the value and calls RaisePropertyChanged with the property
 * name as a string literal. AppointmentSelectedModel turns an Appointment into the id, physician
 * and date and hour strings carried in the Appointments list.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Api.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels;
using Newtonsoft.Json;
using SkiaSharp;

namespace LannoTix.Core.Models.Api.Appointments
{
    /// <summary>
    /// The PropertyName strings are the JSON contract. Renaming a C# property leaves the payload
    /// unchanged, but editing a key changes what is written and what is read back.
    /// </summary>
    public class ManyRdvModel : PropertyNotification, IAppointmentPrescriptions, IPrescriberModel
    {
        private bool _sendMail;

        /// <summary>
        /// Only for creating new rdv
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public bool SendMail
        {
            get { return _sendMail; }
            set
            {
                // Every setter in this class uses the same guard: an unchanged value neither
                // overwrites the field nor raises a notification, so re-assigning the current
                // value is a no-op for bound views.
                if (_sendMail == value)
                {
                    return;
                }

                _sendMail = value;
                // The string must match the property name exactly. A typo compiles fine but leaves
                // views bound to SendMail stale.
                RaisePropertyChanged("SendMail");
            }
        }

        private bool _sendSms;

        /// <summary>
        /// Only for creating new rdv
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        public bool SendSms
        {
            get { return _sendSms; }
            set
            {
                if (_sendSms == value)
                {
                    return;
                }

                _sendSms = value;
                RaisePropertyChanged("SendSms");
            }
        }

        private bool _canPatientConfirm;

        /// <summary>
        /// Set the rdv as available for confirmation
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public bool CanPatientConfirm
        {
            get { return _canPatientConfirm; }
            set
            {
                if (_canPatientConfirm == value)
                {
                    return;
                }

                _canPatientConfirm = value;
                RaisePropertyChanged("CanPatientConfirm");
            }
        }

        /// <summary>
        /// Starts as true, so a newly built model reports the appointment as confirmed. The same
        /// holds for one deserialized from JSON that lacks key d.
        /// </summary>
        private bool _isRdvConfirmed = true;

        [JsonProperty(PropertyName = "d")]
        public bool IsRdvConfirmed
        {
            get { return _isRdvConfirmed; }
            set
            {
                if (_isRdvConfirmed == value)
                {
                    return;
                }

                _isRdvConfirmed = value;
                RaisePropertyChanged("IsRdvConfirmed");
            }
        }

        private string _lastName;

        /// <summary>
        /// Last & First name of the patient
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                // Ordinal comparison is case-sensitive and treats null and the empty string as
                // different values. Going from null to "" therefore still raises a change.
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _lastName = value;
                RaisePropertyChanged("LastName");
            }
        }

        private string _firstName;

        /// <summary>
        /// FirstName of the patient
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _firstName = value;
                RaisePropertyChanged("FirstName");
            }
        }

        private string _email;

        /// <summary>
        /// Email of the patient
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                {
                    return;
                }

                _email = value;
                RaisePropertyChanged("Email");
            }
        }

        /// <summary>
        /// Initialized to an empty PhoneNumber so that bindings and serialization see an object
        /// rather than null until another one is assigned.
        /// </summary>
        private PhoneNumber _phoneNumber = new PhoneNumber();
        /// <summary>
        /// Phone number of the patient
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public PhoneNumber PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                // object.Equals defers to PhoneNumber's own equality. Unless that type overrides
                // it, assigning a different instance raises a change even when the number is the
                // same.
                if (Equals(_phoneNumber, value))
                {
                    return;
                }

                _phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }

        private string _address;

        /// <summary>
        /// Address of the patient
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public string Address
        {
            get { return _address; }
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal))
                {
                    return;
                }

                _address = value;
                RaisePropertyChanged("Address");
            }
        }

        private string _city;

        /// <summary>
        /// City of the patient
        /// </summary>
        [JsonProperty(PropertyName = "j")]
        public string City
        {
            get { return _city; }
            set
            {
                if (string.Equals(_city, value, StringComparison.Ordinal))
                {
                    return;
                }

                _city = value;
                RaisePropertyChanged("City");
            }
        }

        private string _zipcode;

        /// <summary>
        /// Zipcode of the patient
        /// </summary>
        [JsonProperty(PropertyName = "k")]
        public string Zipcode
        {
            get { return _zipcode; }
            set
            {
                if (string.Equals(_zipcode, value, StringComparison.Ordinal))
                {
                    return;
                }

                _zipcode = value;
                RaisePropertyChanged("Zipcode");
            }
        }

        /// <summary>
        /// Kept as a raw int. Zero is the value when key l is absent from the JSON.
        /// </summary>
        private int _phoneType;

        /// <summary>
        /// PhoneNumberConstants type
        /// </summary>
        [JsonProperty(PropertyName = "l")]
        public int PhoneType
        {
            get { return _phoneType; }
            set
            {
                if (_phoneType == value)
                {
                    return;
                }

                _phoneType = value;
                RaisePropertyChanged("PhoneType");
            }
        }

        private bool _isNewPatient;

        /// <summary>
        /// if the patient is a new patient
        /// /!\ Not included after patient search
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public bool IsNewPatient
        {
            get { return _isNewPatient; }
            set
            {
                if (_isNewPatient == value)
                {
                    return;
                }

                _isNewPatient = value;
                RaisePropertyChanged("IsNewPatient");
            }
        }

        private int? _patientId;

        /// <summary>
        /// Reference of an existing patient
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public int? Patient_Id
        {
            get { return _patientId; }
            set
            {
                // Equals on two int? values compares the contained numbers. Null to null and 5 to
                // 5 are no-ops, while null to 5 or 5 to null raise a change.
                if (Equals(_patientId, value))
                {
                    return;
                }

                _patientId = value;
                RaisePropertyChanged("Patient_Id");
            }
        }

        private string _description;

        /// <summary>
        /// Description of the rdv
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                {
                    return;
                }

                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        private List<AssetSelectionApi> _assets;

        /// <summary>
        /// Inform the selected assets for the rdv
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public List<AssetSelectionApi> Assets
        {
            get { return _assets; }
            set
            {
                // For a List, Equals is reference equality. Assigning a new list with the same
                // items raises a change, but adding or removing items in the current list raises
                // nothing.
                if (Equals(_assets, value))
                {
                    return;
                }

                _assets = value;
                RaisePropertyChanged("Assets");
            }
        }

        private List<AppointmentSelectedModel> _appointments;

        /// <summary>
        /// Appointments to book
        /// </summary>
        [JsonProperty(PropertyName = "q")]
        public List<AppointmentSelectedModel> Appointments
        {
            get { return _appointments; }
            set
            {
                // The same reference rule applies here: the appointments to book are only
                // re-announced when a different list object is assigned.
                if (Equals(_appointments, value))
                {
                    return;
                }

                _appointments = value;
                RaisePropertyChanged("Appointments");
            }
        }

        private int[] _icons;

        /// <summary>
        /// Inform the different desktop where the rdv should appear
        /// </summary>
        [JsonProperty(PropertyName = "r")]
        public int[] Icons
        {
            get { return _icons; }
            set
            {
                // Arrays also compare by reference. Replacing an array holding 1 and 2 with
                // another array holding 1 and 2 still notifies, while overwriting an element in
                // place does not.
                if (Equals(_icons, value))
                {
                    return;
                }

                _icons = value;
                RaisePropertyChanged("Icons");
            }
        }

        private DateTime? _birthDate;

        /// <summary>
        /// If the patient not exist
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public DateTime? BirthDate
        {
            get { return _birthDate; }
            set
            {
                // Two DateTime? values match when both are null or both hold the same ticks. Kind
                // is not part of the comparison.
                if (Equals(_birthDate, value))
                {
                    return;
                }

                _birthDate = value;
                RaisePropertyChanged("BirthDate");
            }
        }

        private List<MotiveSelectionApi> _motives;

        /// <summary>
        /// All motives for the selection of the agenda
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        public List<MotiveSelectionApi> Motives
        {
            get { return _motives; }
            set
            {
                // Reference comparison again: replacing the motive list notifies, mutating it does
                // not.
                if (Equals(_motives, value))
                {
                    return;
                }

                _motives = value;
                RaisePropertyChanged("Motives");
            }
        }

        private bool _isAtHome;

        /// <summary>
        /// Inform if the rdv take place at the patient's home
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public bool IsAtHome
        {
            get { return _isAtHome; }
            set
            {
                if (_isAtHome == value)
                {
                    return;
                }

                _isAtHome = value;
                RaisePropertyChanged("IsAtHome");
            }
        }

        /// <summary>
        /// Zero, the default, is what is serialized under key v when no new duration has been set.
        /// </summary>
        private int _newDuration;

        /// <summary>
        /// For modify the duration of an existing rdv
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public int NewDuration
        {
            get { return _newDuration; }
            set
            {
                if (_newDuration == value)
                {
                    return;
                }

                _newDuration = value;
                RaisePropertyChanged("NewDuration");
            }
        }

        private Prescription _prescription;

        /// <summary>
        /// The prescription ids if they set one
        /// </summary>
        [JsonProperty(PropertyName = "w")]
        public Prescription Prescription
        {
            get { return _prescription; }
            set
            {
                // Equality follows Prescription's own Equals. With the default reference
                // comparison, any newly created Prescription counts as a change.
                if (Equals(_prescription, value))
                {
                    return;
                }

                _prescription = value;
                RaisePropertyChanged("Prescription");
            }
        }

        private bool _isNewPrescription;

        /// <summary>
        /// Tel that the Prescription is new and need to create it
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public bool IsNewPrescription
        {
            get { return _isNewPrescription; }
            set
            {
                if (_isNewPrescription == value)
                {
                    return;
                }

                _isNewPrescription = value;
                RaisePropertyChanged("IsNewPrescription");
            }
        }

        private List<int> _prescriptionIds;

        /// <summary>
        /// Prescription links FacilityValue
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public List<int> PrescriptionIds
        {
            get { return _prescriptionIds; }
            set
            {
                // Reference equality on the list: editing the ids in place does not notify.
                if (Equals(_prescriptionIds, value))
                {
                    return;
                }

                _prescriptionIds = value;
                RaisePropertyChanged("PrescriptionIds");
            }
        }

        private bool _isNewPrescriber;

        /// <summary>
        /// flag for if an existing patient need creation of a new prescriber
        /// </summary>
        [JsonProperty(PropertyName = "z")]
        public bool IsNewPrescriber
        {
            get { return _isNewPrescriber; }
            set
            {
                if (_isNewPrescriber == value)
                {
                    return;
                }

                _isNewPrescriber = value;
                RaisePropertyChanged("IsNewPrescriber");
            }
        }

        private Prescriber _prescriber;

        /// <summary>
        /// The prescriber if they set one
        /// </summary>
        [JsonProperty(PropertyName = "a0")]
        public Prescriber Prescriber
        {
            get { return _prescriber; }
            set
            {
                // Equality follows Prescriber's own Equals. A freshly created object usually
                // counts as a change.
                if (Equals(_prescriber, value))
                {
                    return;
                }

                _prescriber = value;
                RaisePropertyChanged("Prescriber");
            }
        }

        /// <summary>
        /// Independent of the Prescriber object: setting one does not update the other. It stays 0
        /// when nothing assigns it or when JSON key a1 is missing.
        /// </summary>
        private int _prescriberId;

        /// <summary>
        /// The id of the prescriber
        /// </summary>
        [JsonProperty(PropertyName = "a1")]
        public int PrescriberId
        {
            get { return _prescriberId; }
            set
            {
                if (_prescriberId == value)
                {
                    return;
                }

                _prescriberId = value;
                RaisePropertyChanged("PrescriberId");
            }
        }
        private List<PrescriptionBooking> _prescriptions;

        /// <summary>
        /// Prescriptions for display in notifications
        /// </summary>
        [JsonIgnore]
        public List<PrescriptionBooking> Prescriptions
        {
            get { return _prescriptions; }
            set
            {
                if (Equals(_prescriptions, value))
                {
                    return;
                }

                _prescriptions = value;
                RaisePropertyChanged("Prescriptions");
            }
        }
    }

    /// <summary>
    /// One slot to book: the appointment id, the physician id, and the start time split into
    /// separate date and hour strings.
    /// </summary>
    public class AppointmentSelectedModel
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Date { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string Hour { get; set; }

        /// <summary>
        /// Leaves every member at its default. Newtonsoft.Json uses this public parameterless
        /// constructor when it deserializes the type.
        /// </summary>
        public AppointmentSelectedModel()
        {
        }

        /// <summary>
        /// Reads the appointment without a null check, so passing null throws a
        /// NullReferenceException.
        /// </summary>
        public AppointmentSelectedModel(Appointment appointment)
        {
            Id = appointment.Id;
            // MM pads the month to two digits but d leaves the day unpadded. A start on the 5th of
            // March gives the year followed by -03-5, and the 15th gives -03-15.
            Date = appointment.StartDateTime.ToString("yyyy-MM-d");
            // H is the 24-hour clock without padding and mm is zero-padded minutes. A start at
            // 9:05 in the morning gives 9:05, and 2:30 in the afternoon gives 14:30.
            Hour = appointment.StartDateTime.ToString("H:mm");
            PhysicianId = appointment.PhysicianId;
        }
    }
}
