/*
 * Shared base for appointment booking models. It holds the patient, name, phone and private note
 * fields along with confirmation, queue and notification flags. Each is exposed as a JSON property
 * under keys b to m and raises a change notification only when its value actually differs. The one
 * rule linking properties sits in IsRdvConfirmed, which turns CanPatientConfirm off whenever the
 * appointment becomes confirmed. The constructor gives every instance a non-null PhoneNumber.
 */
using Mobile.Core.Interfaces;
using Mobile.Core.Views;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;
using Newtonsoft.Json;
using SkiaSharp;

namespace LannoTix.Core.Models.Api.Appointments
{
    /// <summary>
    /// Derived classes add keys of their own. They must not reuse b through m, or serialization
    /// would meet two members under the same JSON name.
    /// </summary>
    public class RdvModelBase : ViewModelBase
    {
        private bool _canPatientConfirm;
        /// <summary>
        /// Defaults to false, so a fresh instance is unconfirmed until a setter or the JSON says
        /// otherwise. NewRdvModel sets it to true in its constructor.
        /// </summary>
        private bool _isRdvConfirmed;
        private bool sendMail;
        private bool sendSms;
        private Patient patient;
        private bool isNewPatient;
        private bool isOnQueue;
        private bool definePatient;
        private string privateNote;
        private string buttonType;
        private string lastName;
        private PhoneNumber phoneNumber;

        public RdvModelBase()
        {
            // Assigned through the setter, so PropertyChanged for PhoneNumber fires during
            // construction as the value goes from null to a new instance.
            PhoneNumber = new PhoneNumber();
        }

        [JsonProperty(PropertyName = "b")]
        public bool CanPatientConfirm
        {
            get => _canPatientConfirm;
            set
            {
                // Nothing here checks IsRdvConfirmed. CanPatientConfirm can be turned back on
                // after confirmation, and the two flags are kept consistent only by the
                // IsRdvConfirmed setter.
                if (value == _canPatientConfirm)
                    return;

                _canPatientConfirm = value;
                RaisePropertyChanged("CanPatientConfirm");
            }
        }

        /// <summary>
        /// Only for creating new rdv
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public bool SendMail
        {
            get { return sendMail; }
            set
            {
                if (sendMail == value)
                {
                    return;
                }

                sendMail = value;
                RaisePropertyChanged("SendMail");
            }
        }

        /// <summary>
        /// Only for creating new rdv
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public bool SendSms
        {
            get { return sendSms; }
            set
            {
                if (sendSms == value)
                {
                    return;
                }

                sendSms = value;
                RaisePropertyChanged("SendSms");
            }
        }

        [JsonProperty(PropertyName = "e")]
        public bool IsRdvConfirmed
        {
            get { return _isRdvConfirmed; }
            set
            {
                if (value == _isRdvConfirmed)
                {
                    return;
                }

                // Confirming clears CanPatientConfirm first, so its notification fires before the
                // one for IsRdvConfirmed. Setting false leaves CanPatientConfirm as it was. During
                // deserialization, a payload with both b and e true ends with CanPatientConfirm
                // false when e is read after b.
                if (value)
                {
                    CanPatientConfirm = false;
                }


                _isRdvConfirmed = value;
                RaisePropertyChanged("IsRdvConfirmed");
            }
        }

        [JsonProperty(PropertyName = "f")]
        public Patient Patient
        {
            get { return patient; }
            set
            {
                // Equality follows Patient's own Equals. With the default reference comparison,
                // assigning any other Patient object notifies even if it describes the same
                // person.
                if (Equals(patient, value))
                {
                    return;
                }

                patient = value;
                RaisePropertyChanged("Patient");
            }
        }

        [JsonProperty(PropertyName = "g")]
        public bool IsNewPatient
        {
            get { return isNewPatient; }
            set
            {
                if (isNewPatient == value)
                {
                    return;
                }

                isNewPatient = value;
                RaisePropertyChanged("IsNewPatient");
            }
        }

        [JsonProperty(PropertyName = "h")]
        public bool IsOnQueue
        {
            get => isOnQueue;
            set
            {
                if (isOnQueue == value)
                {
                    return;
                }

                isOnQueue = value;
                RaisePropertyChanged("IsOnQueue");
            }
        }

        [JsonProperty(PropertyName = "i")]
        public bool DefinePatient
        {
            get { return definePatient; }
            set
            {
                if (definePatient == value)
                {
                    return;
                }

                definePatient = value;
                RaisePropertyChanged("DefinePatient");
            }
        }

        [JsonProperty(PropertyName = "j")]
        public string PrivateNote
        {
            get { return privateNote; }
            set
            {
                // Ordinal comparison is case-sensitive and separates null from "". Changing only
                // the letter case of the note still raises a change.
                if (string.Equals(privateNote, value, StringComparison.Ordinal))
                {
                    return;
                }

                privateNote = value;
                RaisePropertyChanged("PrivateNote");
            }
        }

        [JsonProperty(PropertyName = "k")]
        public string ButtonType
        {
            get { return buttonType; }
            set
            {
                if (string.Equals(buttonType, value, StringComparison.Ordinal))
                {
                    return;
                }

                buttonType = value;
                RaisePropertyChanged("ButtonType");
            }
        }

        /// <summary>
        /// Last & First name of the patient
        /// </summary>
        [JsonProperty(PropertyName = "l")]
        public string LastName
        {
            get { return lastName; }
            set
            {
                if (string.Equals(lastName, value, StringComparison.Ordinal))
                {
                    return;
                }

                lastName = value;
                RaisePropertyChanged("LastName");
            }
        }

        [JsonProperty(PropertyName = "m")]
        public PhoneNumber PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                // Equality follows PhoneNumber's own Equals. Unless that type overrides it, a new
                // instance with the same number still counts as a change.
                if (Equals(phoneNumber, value))
                {
                    return;
                }

                phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }
    }
}
