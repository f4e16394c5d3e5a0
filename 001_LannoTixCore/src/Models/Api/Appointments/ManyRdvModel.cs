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
    /// Request body for booking one or more appointments, serialized with one- or two-letter keys.
    /// The keys run a to z, then a0 and a1, and each must stay unique in this class. Renaming a key
    /// changes the wire format, while renaming a property does not. Each setter raises
    /// PropertyChanged only when the new value differs from the stored one.
    /// </summary>
    public class ManyRdvModel : PropertyNotification, IAppointmentPrescriptions, IPrescriberModel
    {
        private bool mwj;

        /// <summary>
        /// Only for creating new rdv
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public bool SendMail
        {
            get { return mwj; }
            set
            {
                if (mwj == value)
                {
                    return;
                }

                mwj = value;
                RaisePropertyChanged("SendMail");
            }
        }

        private bool mwk;

        /// <summary>
        /// Only for creating new rdv
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        public bool SendSms
        {
            get { return mwk; }
            set
            {
                if (mwk == value)
                {
                    return;
                }

                mwk = value;
                RaisePropertyChanged("SendSms");
            }
        }

        private bool mwl;

        /// <summary>
        /// Set the rdv as available for confirmation
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public bool CanPatientConfirm
        {
            get { return mwl; }
            set
            {
                if (mwl == value)
                {
                    return;
                }

                mwl = value;
                RaisePropertyChanged("CanPatientConfirm");
            }
        }

        /// <summary>
        /// Defaults to true, unlike the other flags. A fresh instance therefore sends "d": true
        /// unless the caller clears it.
        /// </summary>
        private bool mwm = true;

        [JsonProperty(PropertyName = "d")]
        public bool IsRdvConfirmed
        {
            get { return mwm; }
            set
            {
                if (mwm == value)
                {
                    return;
                }

                mwm = value;
                RaisePropertyChanged("IsRdvConfirmed");
            }
        }

        private string mwn;

        /// <summary>
        /// Last & First name of the patient
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public string LastName
        {
            get { return mwn; }
            set
            {
                // Ordinal comparison, so a change only in letter case still notifies, and null and
                // an empty string count as different values.
                if (string.Equals(mwn, value, StringComparison.Ordinal))
                {
                    return;
                }

                mwn = value;
                RaisePropertyChanged("LastName");
            }
        }

        private string mwo;

        /// <summary>
        /// FirstName of the patient
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public string FirstName
        {
            get { return mwo; }
            set
            {
                if (string.Equals(mwo, value, StringComparison.Ordinal))
                {
                    return;
                }

                mwo = value;
                RaisePropertyChanged("FirstName");
            }
        }

        private string mwp;

        /// <summary>
        /// Email of the patient
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public string Email
        {
            get { return mwp; }
            set
            {
                if (string.Equals(mwp, value, StringComparison.Ordinal))
                {
                    return;
                }

                mwp = value;
                RaisePropertyChanged("Email");
            }
        }

        /// <summary>
        /// Starts as an empty instance so a fresh object never sends a null phone number. The
        /// setter still accepts null.
        /// </summary>
        private PhoneNumber mwq = new PhoneNumber();
        /// <summary>
        /// Phone number of the patient
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public PhoneNumber PhoneNumber
        {
            get { return mwq; }
            set
            {
                if (Equals(mwq, value))
                {
                    return;
                }

                mwq = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }

        private string mwr;

        /// <summary>
        /// Address of the patient
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public string Address
        {
            get { return mwr; }
            set
            {
                if (string.Equals(mwr, value, StringComparison.Ordinal))
                {
                    return;
                }

                mwr = value;
                RaisePropertyChanged("Address");
            }
        }

        private string mws;

        /// <summary>
        /// City of the patient
        /// </summary>
        [JsonProperty(PropertyName = "j")]
        public string City
        {
            get { return mws; }
            set
            {
                if (string.Equals(mws, value, StringComparison.Ordinal))
                {
                    return;
                }

                mws = value;
                RaisePropertyChanged("City");
            }
        }

        private string mwt;

        /// <summary>
        /// Zipcode of the patient
        /// </summary>
        [JsonProperty(PropertyName = "k")]
        public string Zipcode
        {
            get { return mwt; }
            set
            {
                if (string.Equals(mwt, value, StringComparison.Ordinal))
                {
                    return;
                }

                mwt = value;
                RaisePropertyChanged("Zipcode");
            }
        }

        /// <summary>
        /// Holds a PhoneNumberConstants value as a plain int. Any int is accepted here and sent as
        /// is.
        /// </summary>
        private int mwu;

        /// <summary>
        /// PhoneNumberConstants type
        /// </summary>
        [JsonProperty(PropertyName = "l")]
        public int PhoneType
        {
            get { return mwu; }
            set
            {
                if (mwu == value)
                {
                    return;
                }

                mwu = value;
                RaisePropertyChanged("PhoneType");
            }
        }

        private bool mwv;

        /// <summary>
        /// if the patient is a new patient
        /// /!\ Not included after patient search
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public bool IsNewPatient
        {
            get { return mwv; }
            set
            {
                if (mwv == value)
                {
                    return;
                }

                mwv = value;
                RaisePropertyChanged("IsNewPatient");
            }
        }

        /// <summary>
        /// Stays null when no existing patient is referenced. Equals on the boxed nullable treats
        /// two nulls as equal, so null to null raises nothing.
        /// </summary>
        private int? mww;

        /// <summary>
        /// Reference of an existing patient
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public int? Patient_Id
        {
            get { return mww; }
            set
            {
                if (Equals(mww, value))
                {
                    return;
                }

                mww = value;
                RaisePropertyChanged("Patient_Id");
            }
        }

        private string mwx;

        /// <summary>
        /// Description of the rdv
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public string Description
        {
            get { return mwx; }
            set
            {
                if (string.Equals(mwx, value, StringComparison.Ordinal))
                {
                    return;
                }

                mwx = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// List&lt;T&gt; does not override Equals, so only assigning a different list instance
        /// notifies. Adding to or removing from the current list raises nothing.
        /// </summary>
        private List<AssetSelectionApi> mwy;

        /// <summary>
        /// Inform the selected assets for the rdv
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public List<AssetSelectionApi> Assets
        {
            get { return mwy; }
            set
            {
                if (Equals(mwy, value))
                {
                    return;
                }

                mwy = value;
                RaisePropertyChanged("Assets");
            }
        }

        /// <summary>
        /// Same rule as Assets: only a new list instance raises PropertyChanged, not changes to its
        /// items.
        /// </summary>
        private List<AppointmentSelectedModel> mwz;

        /// <summary>
        /// Appointments to book
        /// </summary>
        [JsonProperty(PropertyName = "q")]
        public List<AppointmentSelectedModel> Appointments
        {
            get { return mwz; }
            set
            {
                if (Equals(mwz, value))
                {
                    return;
                }

                mwz = value;
                RaisePropertyChanged("Appointments");
            }
        }

        /// <summary>
        /// Arrays compare by reference here, so writing into the current array raises no
        /// notification.
        /// </summary>
        private int[] mxa;

        /// <summary>
        /// Inform the different desktop where the rdv should appear
        /// </summary>
        [JsonProperty(PropertyName = "r")]
        public int[] Icons
        {
            get { return mxa; }
            set
            {
                if (Equals(mxa, value))
                {
                    return;
                }

                mxa = value;
                RaisePropertyChanged("Icons");
            }
        }

        /// <summary>
        /// DateTime equality compares ticks only. A value that differs only in Kind counts as equal
        /// and is not stored.
        /// </summary>
        private DateTime? mxb;

        /// <summary>
        /// If the patient not exist
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public DateTime? BirthDate
        {
            get { return mxb; }
            set
            {
                if (Equals(mxb, value))
                {
                    return;
                }

                mxb = value;
                RaisePropertyChanged("BirthDate");
            }
        }

        private List<MotiveSelectionApi> mxc;

        /// <summary>
        /// All motives for the selection of the agenda
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        public List<MotiveSelectionApi> Motives
        {
            get { return mxc; }
            set
            {
                if (Equals(mxc, value))
                {
                    return;
                }

                mxc = value;
                RaisePropertyChanged("Motives");
            }
        }

        private bool mxd;

        /// <summary>
        /// Inform if the rdv take place at the patient's home
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public bool IsAtHome
        {
            get { return mxd; }
            set
            {
                if (mxd == value)
                {
                    return;
                }

                mxd = value;
                RaisePropertyChanged("IsAtHome");
            }
        }

        /// <summary>
        /// Defaults to 0 and is sent as 0 when never set.
        /// </summary>
        private int mxe;

        /// <summary>
        /// For modify the duration of an existing rdv
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public int NewDuration
        {
            get { return mxe; }
            set
            {
                if (mxe == value)
                {
                    return;
                }

                mxe = value;
                RaisePropertyChanged("NewDuration");
            }
        }

        private Prescription mxf;

        /// <summary>
        /// The prescription ids if they set one
        /// </summary>
        [JsonProperty(PropertyName = "w")]
        public Prescription Prescription
        {
            get { return mxf; }
            set
            {
                if (Equals(mxf, value))
                {
                    return;
                }

                mxf = value;
                RaisePropertyChanged("Prescription");
            }
        }

        private bool mxg;

        /// <summary>
        /// Tel that the Prescription is new and need to create it
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public bool IsNewPrescription
        {
            get { return mxg; }
            set
            {
                if (mxg == value)
                {
                    return;
                }

                mxg = value;
                RaisePropertyChanged("IsNewPrescription");
            }
        }

        /// <summary>
        /// Only a different list instance raises PropertyChanged.
        /// </summary>
        private List<int> mxh;

        /// <summary>
        /// Prescription links FacilityValue
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public List<int> PrescriptionIds
        {
            get { return mxh; }
            set
            {
                if (Equals(mxh, value))
                {
                    return;
                }

                mxh = value;
                RaisePropertyChanged("PrescriptionIds");
            }
        }

        private bool mxi;

        /// <summary>
        /// flag for if an existing patient need creation of a new prescriber
        /// </summary>
        [JsonProperty(PropertyName = "z")]
        public bool IsNewPrescriber
        {
            get { return mxi; }
            set
            {
                if (mxi == value)
                {
                    return;
                }

                mxi = value;
                RaisePropertyChanged("IsNewPrescriber");
            }
        }

        private Prescriber mxj;

        /// <summary>
        /// The prescriber if they set one
        /// </summary>
        [JsonProperty(PropertyName = "a0")]
        public Prescriber Prescriber
        {
            get { return mxj; }
            set
            {
                if (Equals(mxj, value))
                {
                    return;
                }

                mxj = value;
                RaisePropertyChanged("Prescriber");
            }
        }

        /// <summary>
        /// Defaults to 0 and is always sent, even when Prescriber is null.
        /// </summary>
        private int mxk;

        /// <summary>
        /// The id of the prescriber
        /// </summary>
        [JsonProperty(PropertyName = "a1")]
        public int PrescriberId
        {
            get { return mxk; }
            set
            {
                if (mxk == value)
                {
                    return;
                }

                mxk = value;
                RaisePropertyChanged("PrescriberId");
            }
        }
        /// <summary>
        /// Marked JsonIgnore, so this list stays on the device and is never sent or read under any
        /// key.
        /// </summary>
        private List<PrescriptionBooking> mxl;

        /// <summary>
        /// Prescriptions for display in notifications
        /// </summary>
        [JsonIgnore]
        public List<PrescriptionBooking> Prescriptions
        {
            get { return mxl; }
            set
            {
                if (Equals(mxl, value))
                {
                    return;
                }

                mxl = value;
                RaisePropertyChanged("Prescriptions");
            }
        }
    }

    /// <summary>
    /// One slot to book, sent inside ManyRdvModel.Appointments under keys a to d.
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
        /// Lets Json.NET create an instance without an Appointment and then fill the properties
        /// from keys a to d.
        /// </summary>
        public AppointmentSelectedModel()
        {
        }

        public AppointmentSelectedModel(Appointment appointment)
        {
            Id = appointment.Id;
            // The month is zero-padded but the day is not. Day 5 of month 3 gives "yyyy-03-5", and
            // day 15 gives "yyyy-03-15".
            Date = appointment.StartDateTime.ToString("yyyy-MM-d");
            // Uses the 24-hour clock with no leading zero on the hour: 9:05 gives "9:05" and 14:30
            // gives "14:30".
            Hour = appointment.StartDateTime.ToString("H:mm");
            PhysicianId = appointment.PhysicianId;
        }
    }
}
