/*
 * Links one prescription to one appointment. The record is stored by sqlite-net and serialized by
 * Json.NET under one-letter keys, and its setters raise change notifications only when the value
 * really changes. Night, Sunday and emergency exist twice: as three UI flags that exclude each
 * other, and as the single persisted Complement code. PrepareFormat folds the flags into
 * Complement. FillInfoLabels goes the other way: it builds the Info, StatusInfo and CountInfo
 * display strings from Count, Prescription and Appointment, then sets one flag from Complement.
 * The Prescription and Appointment objects are neither stored nor serialized; only their ids are.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;
using SQLite;
using Mobile.Core.Views;
using Calnotia.Billing.Interfaces;
using Calnotia.Billing.Models.Enums;
using System;
using System.Linq;

namespace LannoTix.Core.Models.Db
{
    /// <summary>
    /// Mapped to the table AppointmentPrescription2 rather than the class name, so renaming the
    /// class leaves the table name unchanged.
    /// </summary>
    [Table("AppointmentPrescription2")]
    public class AppointmentPrescription : PropertyNotification, IAppointmentPrescription
    {
        /// <summary>
        /// Excluded from JSON, so serialized payloads carry no local row id.
        /// </summary>
        [JsonIgnore]
        public int Id
        {
            get => _id;
            set
            {
                // Every setter in the class returns early on an equal value, so assigning the
                // current value raises no PropertyChanged.
                if (_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "a")]
        public DateTime CreationDate
        {
            get => _creationDate;
            set
            {
                // DateTime.Equals compares ticks only, so the same instant with a different Kind
                // counts as unchanged and the stored Kind is kept.
                if (DateTime.Equals(_creationDate, value))
                {
                    return;
                }

                _creationDate = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "b")]
        public int AppointmentId
        {
            get => _appointmentId;
            set
            {
                if (_appointmentId == value)
                {
                    return;
                }

                _appointmentId = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "c")]
        public int PrescriptionId
        {
            get => _prescriptionId;
            set
            {
                if (_prescriptionId == value)
                {
                    return;
                }

                _prescriptionId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Explicit interface view of Prescription: reads return the concrete property, and writes
        /// cast to Prescription, so an IPrescription of another class throws InvalidCastException
        /// while null passes through and clears it.
        /// </summary>
        IPrescription IAppointmentPrescription.Prescription 
        { 
            get => Prescription; 
            set
            {
                if (Equals(Prescription, value))
                {
                    return;
                }

                Prescription = (Prescription) value; 
                RaisePropertyChanged(nameof(IAppointmentPrescription.Prescription));
            }
        }

        [JsonProperty(PropertyName = "d")]
        public int Count
        {
            get => _count;
            set
            {
                if (_count == value)
                {
                    return;
                }

                _count = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The lifted == treats null and a number as different and two nulls as equal, so switching
        /// between null and a value always notifies.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public int? PrescriptionBillId
        {
            get => _prescriptionBillId;
            set
            {
                if (_prescriptionBillId == value)
                {
                    return;
                }

                _prescriptionBillId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Has Ignore but not JsonIgnore, so it is left out of the table yet still serialized by
        /// Json.NET under its property name.
        /// </summary>
        [Ignore]
        public IPrescriptionBill PrescriptionBill
        {
            get => _prescriptionBill;
            set
            {
                if (Equals(_prescriptionBill, value))
                {
                    return;
                }

                _prescriptionBill = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Persisted form of the night, Sunday or emergency choice, where null means none of the
        /// three; PrepareFormat writes it and FillInfoLabels reads it.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public CodeComplementPrestation? Complement
        {
            get => _complement;
            set
            {
                if (_complement == value)
                {
                    return;
                }

                _complement = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "g")]
        public bool Checkup
        {
            get => _checkup;
            set
            {
                if (_checkup == value)
                {
                    return;
                }

                _checkup = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "h")]
        public string Quotation
        {
            get => _quotation;
            set
            {
                // Ordinal comparison matches exact characters, so a change of case alone does
                // notify, while null to null raises nothing.
                if (string.Equals(_quotation, value, StringComparison.Ordinal))
                {
                    return;
                }

                _quotation = value;
                RaisePropertyChanged();
            }
        }

        private bool _isNight;

        /// <summary>
        /// The night, Sunday and emergency flags are neither stored nor serialized; FillInfoLabels
        /// sets them from Complement and PrepareFormat reads them back.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsNight
        {
            get { return _isNight; }
            set
            {
                if (_isNight == value)
                {
                    return;
                }

                _isNight = value;
                RaisePropertyChanged();
                // Turning a flag on clears the other two, so at most one of the three is true;
                // turning it off leaves the others alone. The nested setters stop quickly: with
                // IsSunday true, setting IsNight true sets IsSunday false, which skips this
                // branch, and IsEmergency is already false, so it returns at once.
                if (value)
                {
                    IsSunday = false;
                    IsEmergency = false;
                }
            }
        }
        private bool _isSunday;

        [Ignore]
        [JsonIgnore]
        public bool IsSunday
        {
            get { return _isSunday; }
            set
            {
                if (_isSunday == value)
                {
                    return;
                }

                _isSunday = value;
                RaisePropertyChanged();
                if (value)
                {
                    IsNight = false;
                    IsEmergency = false;
                }
            }
        }
        private bool _isEmergency;

        [Ignore]
        [JsonIgnore]
        public bool IsEmergency
        {
            get { return _isEmergency; }
            set
            {
                if (_isEmergency == value)
                {
                    return;
                }

                _isEmergency = value;
                RaisePropertyChanged();
                if (value)
                {
                    IsNight = false;
                    IsSunday = false;
                }
            }
        }

        /// <summary>
        /// Not stored or serialized, and setting it does not change PrescriptionId, so the caller
        /// must keep the two in step; SetInfo reads it.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Prescription Prescription
        {
            get => _prescription;
            set
            {
                if (Equals(_prescription, value))
                {
                    return;
                }

                _prescription = value;
                RaisePropertyChanged(nameof(IAppointmentPrescription.Prescription));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Not stored or serialized and independent of AppointmentId; SetCountInfo and
        /// SetStatusInfo read its Status and skip their lookups when it is null.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Appointment Appointment
        {
            get => _appointment;
            set
            {
                if (Equals(_appointment, value))
                {
                    return;
                }

                _appointment = value;
                RaisePropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected == value)
                {
                    return;
                }

                _IsSelected = value;
                RaisePropertyChanged();
            }
        }

        [Ignore]
        [JsonIgnore]
        public bool IsDetailsVisible
        {
            get { return _IsDetailsVisible; }
            set
            {
                if (_IsDetailsVisible == value)
                {
                    return;
                }

                _IsDetailsVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Separate from IsSunday and untouched by the exclusive flags; nothing in this class sets
        /// it, so callers must set it for PrepareFormat to produce U.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsOnSunday
        {
            get => _isOnSunday;
            set
            {
                if (_isOnSunday == value)
                {
                    return;
                }

                _isOnSunday = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilt by SetInfo on each FillInfoLabels call.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Info
        {
            get => _info;
            set
            {
                if (string.Equals(_info, value, StringComparison.Ordinal))
                {
                    return;
                }

                _info = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set by SetStatusInfo only for unconfirmed statuses; otherwise the earlier value stays.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string StatusInfo
        {
            get => _statusInfo;
            set
            {
                if (string.Equals(_statusInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                _statusInfo = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set by SetCountInfo; keeps its earlier value when Count is not positive and Appointment
        /// is null.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string CountInfo
        {
            get => _countInfo;
            set
            {
                if (string.Equals(_countInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                _countInfo = value;
                RaisePropertyChanged();
            }
        }

        private int _id, _appointmentId, _count, _prescriptionId;
        private int? _prescriptionBillId;
        private DateTime _creationDate;
        private IPrescriptionBill _prescriptionBill;
        private CodeComplementPrestation? _complement;
        private bool _checkup;

        private string _quotation;
        private Prescription _prescription;
        private Appointment _appointment;
        private bool _IsSelected;
        private bool _IsDetailsVisible;
        private bool _isOnSunday;
        private string _info;
        private string _statusInfo;
        private string _countInfo;

        /// <summary>
        /// Picks one Complement code from the flags in the priority order night, Sunday, emergency,
        /// and writes null when none is set, which drops any earlier code. Example: IsOnSunday and
        /// IsEmergency both true gives U, because IsOnSunday is not one of the flags that exclude
        /// each other.
        /// </summary>
        public void PrepareFormat()
        {
            // IsNight maps to N (nuit), so night takes priority even if IsOnSunday is also set.
            if (IsNight)
            {
                Complement = CodeComplementPrestation.N;
            }
            else if (IsOnSunday)
            {
                // Uses IsOnSunday, not IsSunday, so a Sunday toggle made in the UI alone does not
                // set U (dimanche) here.
                Complement = CodeComplementPrestation.U;
            }
            else if (IsEmergency)
            {
                Complement = CodeComplementPrestation.F;
            }
            else
            {
                Complement = null;
            }

        }

        /// <summary>
        /// Builds the three labels, then turns Complement back into one flag, and setting that flag
        /// clears the other two. A null Complement leaves the flags as they were. Code U sets
        /// IsSunday, not IsOnSunday, so a later PrepareFormat gives U back only when IsOnSunday is
        /// also true.
        /// </summary>
        public void FillInfoLabels()
        {
            SetInfo();
            SetStatusInfo();
            SetCountInfo();

            if (Complement.HasValue)
            {
                // Any code other than U, N and F matches no case and sets no flag.
                switch (Complement.Value)
                {
                    case CodeComplementPrestation.U:
                        IsSunday = true;
                        break;
                    case CodeComplementPrestation.N:
                        IsNight = true;
                        break;
                    case CodeComplementPrestation.F:
                        IsEmergency = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Prefers the session number, so Count 3 gives "Séance 3"; when Count is zero or negative,
        /// the appointment's status title is used instead.
        /// </summary>
        private void SetCountInfo()
        {
            if (Count > 0)
            {
                CountInfo = $"Séance {Count}";
            }
            else if (Appointment != null)
            {
                // A status missing from the dictionary gives a null title, shown as empty.
                CountInfo = (string)Dictionaries.AppointmentStatusTitle[Appointment.Status] ?? "";
            }
        }

        /// <summary>
        /// Leaves StatusInfo unchanged when there is no appointment or its status is one of the
        /// confirmed statuses, so a label set earlier is not cleared.
        /// </summary>
        private void SetStatusInfo()
        {
            if (Appointment == null ||
                AppointmentStatusExtension.AppointmentConfirmedStatuses.Contains(Appointment.Status))
            {
                return;
            }

            string statusInfo = (string)Dictionaries.AppointmentStatusTitle[Appointment.Status];
            StatusInfo = statusInfo;
        }

        /// <summary>
        /// Rebuilds Info from scratch on each call. Example: Count 2, AppointmentCount 10 and
        /// AppointmentMax 12 give "rendez-vous 2 sur 10 (12 max.)", and with no Prescription it
        /// stops at "rendez-vous 2". Each += raises PropertyChanged, so listeners may see the
        /// partial strings.
        /// </summary>
        private void SetInfo()
        {
            Info = $"rendez-vous {Count}";

            if (Prescription == null)
            {
                return;
            }

            Info += $" sur {Prescription.AppointmentCount}";

            if (Prescription.AppointmentMax != null)
            {
                Info += $" ({Prescription.AppointmentMax} max.)";
            }
        }
    }
}
