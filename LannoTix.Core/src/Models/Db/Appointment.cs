/*
 * Holds one appointment as a SQLite row and as a JSON payload with short property keys, and raises
 * PropertyChanged only when a property really changes. Some values are not stored or sent but are
 * filled in afterwards for display. SetPhysician fills the physician name, ComputeDuration builds
 * a minute label, SetOfficeNames takes the office from UserSettings, and SetPhoneNumber picks a
 * mobile number. SetPhoneNumber reads numbers either from the loaded Patient or from the local
 * database. None of these helpers runs on its own, so each must be called again after the values
 * it reads change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Mobile.Core;
using Mobile.Core.Extensions;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Core.Models.Db
{
    /// <summary>
    /// Members marked [Ignore] are not columns of the SQLite table and members marked [JsonIgnore]
    /// are left out of JSON. Assets, Motives, Prescriptions and Patient therefore travel in JSON
    /// without being stored in this table. HasSentReminder and ReminderDate are stored but never
    /// serialized. IndexInList has [Ignore] but no JsonProperty, so it is serialized under its own
    /// name, "IndexInList".
    /// </summary>
    public class Appointment : ModelBaseApi, LannoTix.Core.Interfaces.IAppointmentSummary, INotifyPropertyChanged, LannoTix.Core.Interfaces.ViewModels.IHavePhysicianName
    {
        /// <summary>
        /// A public parameterless constructor lets sqlite-net and Newtonsoft.Json create instances
        /// before filling them property by property.
        /// </summary>
        public Appointment()
        {
        }

        
        /// <summary>
        /// Assigns through the setters, so events fire, though nothing can be subscribed yet.
        /// Duration stays null until ComputeDuration is called.
        /// </summary>
        public Appointment(string subject, DateTime start, DateTime end)
        {
            Subject = subject;
            StartDateTime = start;
            EndDateTime = end;
        }

        /// <summary>
        /// There is no AutoIncrement attribute, so the stored key is whatever value was assigned,
        /// and two unsaved instances both start at 0.
        /// </summary>
        [PrimaryKey]
        [JsonProperty(PropertyName = "i")]
        public int Id
        {
            get => _id;
            set
            {
                // Every setter returns early on an equal value, so bindings are not refreshed by
                // writes that change nothing.
                if (_id == value) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "s")]
        public string Subject
        {
            get => _subject;
            set
            {
                // Ordinal comparison means a change of letter case counts as a change, and null
                // and "" are treated as different values.
                if (string.Equals(_subject, value, StringComparison.Ordinal)) return;
                _subject = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "d")]
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "c")]
        public bool CanPatientConfirm
        {
            get => _canPatientConfirm;
            set
            {
                if (_canPatientConfirm == value) return;
                _canPatientConfirm = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "lc")]
        public bool IsLateCancellation
        {
            get => _isLateCancellation;
            set
            {
                if (_isLateCancellation == value) return;
                _isLateCancellation = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "sd")]
        public bool IsSlotDuplicated
        {
            get => _isSlotDuplicated;
            set
            {
                if (_isSlotDuplicated == value) return;
                _isSlotDuplicated = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "ip")]
        public bool IsPrivate
        {
            get => _isPrivate;
            set
            {
                if (_isPrivate == value) return;
                _isPrivate = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "ib")]
        public bool IsBlocked
        {
            get => _isBlocked;
            set
            {
                if (_isBlocked == value) return;
                _isBlocked = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "ih")]
        public bool IsAtHome
        {
            get => _isAtHome;
            set
            {
                if (_isAtHome == value) return;
                _isAtHome = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "n")]
        public int Count
        {
            get => _count;
            set
            {
                if (_count == value) return;
                _count = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "h")]
        public bool HideInAgenda
        {
            get => _hideInAgenda;
            set
            {
                if (_hideInAgenda == value) return;
                _hideInAgenda = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "b")]
        public bool BillReminder
        {
            get => _billReminder;
            set
            {
                if (_billReminder == value) return;
                _billReminder = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Enum equality guard; the value is stored in SQLite and sent under "sa".
        /// </summary>
        [JsonProperty(PropertyName = "sa")]
        public AppointmentStatus Status
        {
            get => _status;
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "st")]
        public DateTime StartDateTime
        {
            get => _startDateTime;
            set
            {
                // DateTime.Equals compares ticks only. A value with the same ticks but a different
                // Kind is ignored and the old Kind is kept.
                if (_startDateTime.Equals(value))
                    return;
                _startDateTime = value;

                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "et")]
        public DateTime EndDateTime
        {
            get => _endDateTime;
            set
            {
                if (_endDateTime.Equals(value))
                    return;
                _endDateTime = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId
        {
            get => _physicianId;
            set
            {
                if (string.Equals(_physicianId, value, StringComparison.Ordinal)) return;
                _physicianId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Equals on lists compares references. Assigning a new list with the same items still
        /// notifies, while adding to or removing from the current list does not.
        /// </summary>
        [JsonProperty(PropertyName = "ra")]
        [Ignore]
        public List<AppointmentAssetRelation> Assets
        {
            get => _assets;
            set
            {
                if (Equals(_assets, value)) return;
                _assets = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "rm")]
        [Ignore]
        public List<MotiveAppointmentRelation> Motives
        {
            get => _motives;
            set
            {
                if (Equals(_motives, value)) return;
                _motives = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Neither stored nor serialized; SetPhysician assigns it together with PhysicianName.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Physician Physician
        {
            get => _physician;
            set
            {
                if (Equals(_physician, value)) return;
                _physician = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A pour but d'afficher le numéro de téléphone du patient, dans la liste des rendeux-vous de la journée, dans ConfirmView
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string ReminderPhone
        {
            get => _reminderPhone;
            set
            {
                if (string.Equals(_reminderPhone, value, StringComparison.Ordinal)) return;
                _reminderPhone = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public bool HasPhone
        {
            get => _hasPhone;
            set
            {
                if (_hasPhone == value) return;
                _hasPhone = value;
                OnPropertyChanged();
            }
        }


        [Ignore]
        [JsonIgnore]
        public string PhysicianName
        {
            get => _physicianName;
            set
            {
                if (string.Equals(_physicianName, value, StringComparison.Ordinal)) return;
                _physicianName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Physician is assigned before the name is built. A null argument leaves Physician null
        /// and then throws when LastName is read.
        /// </summary>
        public void SetPhysician(Physician physician)
        {
            Physician = physician;
            // Builds the name as last name, space, first name, so "A" and "B" give "A B". A null
            // part becomes empty and leaves a stray space.
            PhysicianName = physician.LastName + " " + physician.FirstName;
        }

        /// <summary>
        /// Equals on boxed nullable ints compares values, so null to null does not notify.
        /// </summary>
        [JsonProperty(PropertyName = "paid")]
        public int? PatientId
        {
            get => _patientId;
            set
            {
                if (Equals(_patientId, value)) return;
                _patientId = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "ha")]
        public bool HasAsset
        {
            get => _hasAsset;
            set
            {
                if (_hasAsset == value) return;
                _hasAsset = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Indique si l'utilisateur a envoyé le rappel au patient manuellement
        /// </summary>
        [JsonIgnore]
        public bool HasSentReminder
        {
            get => _hasSentReminder;
            set
            {
                if (_hasSentReminder == value) return;
                _hasSentReminder = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Like HasSentReminder, stored locally but not sent in JSON. It stays DateTime.MinValue
        /// until assigned.
        /// </summary>
        [JsonIgnore]
        public DateTime ReminderDate
        {
            get => _reminderDate;
            set
            {
                if (_reminderDate.Equals(value))
                    return;
                _reminderDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Serialized under "pa" but not a column. SetPhoneNumber reads its PhoneNumbers when it is
        /// called for an office.
        /// </summary>
        [JsonProperty(PropertyName = "pa")]
        [Ignore]
        public virtual Patient Patient
        {
            get => _patient;
            set
            {
                if (Equals(_patient, value)) return;
                _patient = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "ifo")]
        public bool IsFromOnline
        {
            get => _isFromOnline;
            set
            {
                if (_isFromOnline == value) return;
                _isFromOnline = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "ai")]
        public AppointmentInfo AppointmentInfo
        {
            get => _appointmentInfo;
            set
            {
                // The == guard compares references unless AppointmentInfo defines its own
                // operator.
                if (_appointmentInfo == value) return;
                _appointmentInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stored and sent separately from the Prescriptions list, which is not a column. Nothing
        /// here keeps the count and the list in step.
        /// </summary>
        [JsonProperty(PropertyName = "pc")]
        public int PrescriptionCount
        {
            get => _prescriptionCount;
            set
            {
                if (_prescriptionCount == value) return;
                _prescriptionCount = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "p")]
        [Ignore]
        public List<AppointmentPrescription> Prescriptions
        {
            get => _prescriptions;
            set
            {
                if (Equals(_prescriptions, value)) return;
                _prescriptions = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public string Duration
        {
            get => _duration;
            set
            {
                if (string.Equals(_duration, value, StringComparison.Ordinal)) return;
                _duration = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers nothing happens. CallerMemberName supplies the name of the
            // property whose setter made the call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This is not recomputed when StartDateTime or EndDateTime change, so it must be called
        /// again after either one is set.
        /// </summary>
        public void ComputeDuration()
        {
            // TotalMinutes is a double: 09:00 to 09:45 gives "45 min", 30 seconds gives "0.5 min"
            // in the current culture's format, and an end before the start gives a negative value.
            Duration = (EndDateTime - StartDateTime).TotalMinutes + " min";
        }

        [Ignore]
        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                    return;
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public bool IsForOfficeSMS
        {
            get => _isForOfficeSms;
            set
            {
                if (_isForOfficeSms == value) return;
                _isForOfficeSms = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Kept only in memory for list display; it is not a column, but it is still serialized.
        /// </summary>
        [Ignore]
        public int IndexInList
        {
            get => _indexInList;
            set
            {
                if (_indexInList == value) return;
                _indexInList = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public string OfficeName
        {
            get => _officeName;
            set
            {
                if (string.Equals(_officeName, value, StringComparison.Ordinal)) return;
                _officeName = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public string OfficeAddress
        {
            get => _officeAddress;
            set
            {
                if (string.Equals(_officeAddress, value, StringComparison.Ordinal)) return;
                _officeAddress = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public bool IsNewSerie
        {
            get => _isNewSerie;
            set
            {
                if (_isNewSerie == value) return;
                _isNewSerie = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// NewEndForSerie and OldEndForSerie live only in memory and stay DateTime.MinValue until
        /// set.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public DateTime NewEndForSerie
        {
            get => _newEndForSerie;
            set
            {
                if (_newEndForSerie.Equals(value))
                    return;
                _newEndForSerie = value;
                OnPropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public DateTime OldEndForSerie
        {
            get => _oldEndForSerie;
            set
            {
                if (_oldEndForSerie.Equals(value))
                    return;
                _oldEndForSerie = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Backing fields start at language defaults: false, 0, null, or DateTime.MinValue for
        /// dates.
        /// </summary>
        private bool _isSelected;

        private int _id;
        private string _subject;
        private string _description;
        private bool _canPatientConfirm;
        private bool _isLateCancellation;
        private bool _isSlotDuplicated;
        private bool _isPrivate;
        private bool _isBlocked;
        private bool _isAtHome;
        private int _count;
        private bool _hideInAgenda;
        private bool _billReminder;
        private AppointmentStatus _status;
        private DateTime _startDateTime;
        private DateTime _endDateTime;
        private string _physicianId;
        private List<AppointmentAssetRelation> _assets;
        private List<MotiveAppointmentRelation> _motives;
        private Physician _physician;
        private string _reminderPhone;
        private bool _hasPhone;
        private string _physicianName;
        private int? _patientId;
        private bool _hasAsset;
        private bool _hasSentReminder;
        private DateTime _reminderDate;
        private Patient _patient;
        private bool _isFromOnline;
        private AppointmentInfo _appointmentInfo;
        private int _prescriptionCount;
        private List<AppointmentPrescription> _prescriptions;
        private string _duration;
        private bool _isForOfficeSms;
        private int _indexInList;
        private string _officeName;
        private string _officeAddress;
        private bool _isNewSerie;
        private DateTime _newEndForSerie;
        private DateTime _oldEndForSerie;

        /// <summary>
        /// Fills OfficeName and OfficeAddress from the office list kept in UserSettings: among the
        /// offices the physician has not left, the one whose timetable covers the day and hour of
        /// the appointment, otherwise the first one. Without an office list, nothing changes.
        /// </summary>
        public void SetOfficeNames()
        {
            // A missing UserSettings.Current is treated like a missing office list and returns
            // before anything is written.
            var officePhysicians = UserSettings.Current?.OfficePhysicians;
            if (officePhysicians?.PhysicianOfficeRelations == null)
                return;

            // The relation PhysicianId is compared with == on strings, which is ordinal. Offices
            // the physician has left are dropped before any other choice.
            var relations = officePhysicians.PhysicianOfficeRelations
                .Where(x => x.PhysicianId == PhysicianId && !x.HasLeft)
                .ToList();
            // Only the time of day is compared, so the date part of a filter's Start and End does
            // not matter.
            var time = StartDateTime.TimeOfDay;
            // The window is half-open. For a Tuesday 10:30 appointment, a Tuesday filter from
            // 08:00 to 12:00 matches, while a 12:00 appointment does not. A window that crosses
            // midnight, such as 22:00 to 02:00, can never match. Deleted filters and relations
            // with null Filters are skipped.
            var relation = relations.FirstOrDefault(x => x.Filters?.Any(f => !f.IsDeleted
                                   && f.IsDayFlagsSelected(StartDateTime.DayOfWeek)
                                   && f.Start.TimeOfDay <= time && time < f.End.TimeOfDay) == true)
                           ?? relations.FirstOrDefault();
            // With no relations, relation is null and no Id matches. With a null AllOffices,
            // office is null. Both cases then clear OfficeName and OfficeAddress to null instead
            // of leaving them unchanged.
            var office = officePhysicians.AllOffices?.FirstOrDefault(x => x.Id == relation?.OfficeId);

            OfficeName = office?.Name;
            // Missing parts become empty and Trim removes only outer spaces. A null Address with a
            // zip code and city gives "zip city", but a missing middle part leaves a double space.
            OfficeAddress = office == null ? null : $"{office.Address} {office.Zipcode} {office.City}".Trim();
        }

        /// <summary>
        /// Only the office path reads the in-memory Patient.PhoneNumbers. The patient path queries
        /// the database through GetMobilePhone. Both set ReminderPhone and HasPhone and return the
        /// chosen number, or null.
        /// </summary>
        public async Task<PhoneNumber> SetPhoneNumber(bool isForOffice)
        {
            if (isForOffice == false)
                return await this.GetMobilePhone(this.PatientId);

            var localPhoneNumbers = this.Patient?.PhoneNumbers;

            // Prefers the first number typed Mobile and otherwise the first whose Phone passes
            // IsMobilePhone. A null Patient or a null list yields null.
            var phoneNumber = localPhoneNumbers?.FirstOrDefault(x => x.PhoneNumberType == PhoneNumberType.Mobile) ?? localPhoneNumbers?.FirstOrDefault(x => x.Phone.IsMobilePhone());
            var mobilePhone = phoneNumber;
            // The French fallback text is shown in place of a number. HasPhone is computed from
            // the found number, not from ReminderPhone, so it stays false when the fallback is
            // shown.
            this.ReminderPhone = mobilePhone?.Phone ?? "Pas de portable trouvé";
            this.HasPhone = !string.IsNullOrEmpty(mobilePhone?.Phone);
            return mobilePhone;
        }

        private async Task<PhoneNumber> GetMobilePhone(int? patientId)
        {
            // Awaits a database read of every PhoneNumber row for this patient, then applies the
            // same choice and the same display updates as the office path.
            var phoneNumbers = await DbAccessor.Current.GetAllAsync<PhoneNumber>(x => x.PatientId == patientId);
            var phoneNumber = phoneNumbers.FirstOrDefault(x => x.PhoneNumberType == PhoneNumberType.Mobile) ?? phoneNumbers.FirstOrDefault(x => x.Phone.IsMobilePhone());
            var mobilePhone = phoneNumber;
            this.ReminderPhone = mobilePhone?.Phone ?? "Pas de portable trouvé";
            this.HasPhone = !string.IsNullOrEmpty(mobilePhone?.Phone);
            return mobilePhone;
        }
    }
}
