/*
 * Wraps a Prescription as a bindable item that a list can select, count and bill against, and
 * raises change notifications through the inherited RaisePropertyChanged. The constructors copy
 * the id and title from the prescription. Given existing appointment-prescription links, they also
 * mark the item selected and take its count from the matching link. Every setter returns early on
 * an unchanged value, and setters that feed computed text properties also notify those. Only the
 * id, the selection flag and the title are written to JSON, under keys a, b and c; Json.NET still
 * serializes the public get-only PatientName under its own name.
 */
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Billing;
using Mobile.Core.Views;
using Newtonsoft.Json;

namespace LannoTix.Core.Interfaces.Api
{
    public class PrescriptionBooking : PropertyNotification
    {
        private int _id;
        private bool _isSelected;
        private string _title;
        private IReadOnlyList<string> _errors;
        private List<AppointmentPrescription> _appointmentPrescriptions;
        private Prescription _prescription;
        private PatientBeneficiaireViewModel _patientBeneficiaire;
        private int? _billedCount;
        private int? _toBillCount;
        private bool _showAppointments;
        private string _errorMessage;
        private bool _isFormatOk;
        private int? _count;

        /// <summary>
        /// Gives Json.NET a public parameterless constructor, which it uses by default when
        /// deserializing; the other constructors need a prescription.
        /// </summary>
        public PrescriptionBooking()
        {
        }

        /// <summary>
        /// prescription must be non-null because its Id is read right after assignment. A null
        /// title is replaced by a fixed placeholder, but an empty title is kept.
        /// </summary>
        public PrescriptionBooking(Prescription prescription)
        {
            Prescription = prescription;
            Id = prescription.Id;
            Title = prescription.Title ?? "Sans titre";
        }

        /// <summary>
        /// Chains to the single-argument constructor first so that Id is set before the lookup.
        /// Only the first link whose PrescriptionId matches is used; with no match the item stays
        /// unselected and Count stays null. AppointmentPrescriptions is not filled from this list.
        /// </summary>
        public PrescriptionBooking(Prescription prescription, IList<AppointmentPrescription> appointmentPrescriptions)
            : this(prescription)
        {
            var currentAppointmentPrescription = appointmentPrescriptions.FirstOrDefault(x => x.PrescriptionId == Id);

            if (currentAppointmentPrescription != null)
            {
                IsSelected = true;
                // A negative stored count is read as no count, so -1 becomes null.
                Count = currentAppointmentPrescription.Count < 0 ? null : currentAppointmentPrescription.Count;
            }
        }

        /// <summary>
        /// Serialized under key a rather than the property name.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public int Id
        {
            get => _id;
            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "b")]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "c")]
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value))
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Equals compares references unless the list's type overrides it, so a new list with the
        /// same contents still notifies. HasError is notified before Errors itself.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> Errors
        {
            get => _errors;
            set
            {
                if (Equals(_errors, value))
                {
                    return;
                }

                _errors = value;
                RaisePropertyChanged(nameof(HasError));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True only when Errors is non-null and holds at least one entry.
        /// </summary>
        [JsonIgnore]
        public bool HasError => Errors?.Any() == true;

        [JsonIgnore]
        public List<AppointmentPrescription> AppointmentPrescriptions
        {
            get => _appointmentPrescriptions;
            set
            {
                // Equals on List<T> compares references, so assigning the same list again is
                // ignored, while a copy with equal contents notifies.
                if (Equals(_appointmentPrescriptions, value))
                {
                    return;
                }

                _appointmentPrescriptions = value;
                RaisePropertyChanged();
            }
        }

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
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Internal, so Json.NET skips it by default even without JsonIgnore. Its setter also
        /// notifies PatientName.
        /// </summary>
        internal PatientBeneficiaireViewModel PatientBeneficiaire
        {
            get => _patientBeneficiaire;
            set
            {
                if (Equals(_patientBeneficiaire, value))
                {
                    return;
                }

                _patientBeneficiaire = value;
                RaisePropertyChanged(nameof(PatientName));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Last name, a space, then first name. With no beneficiary both operands are null and the
        /// result is a single space; a beneficiary with a null Patient throws
        /// NullReferenceException.
        /// </summary>
        public string PatientName => PatientBeneficiaire?.Patient.LastName + " " + PatientBeneficiaire?.Patient.FirstName;

        [JsonIgnore]
        public int? BilledCount
        {
            get => _billedCount;
            set
            {
                if (_billedCount == value)
                {
                    return;
                }

                _billedCount = value;
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public int? ToBillCount
        {
            get => _toBillCount;
            set
            {
                if (_toBillCount == value)
                {
                    return;
                }

                _toBillCount = value;
                // ToBillCountString depends on this value, so it is notified first.
                RaisePropertyChanged(nameof(ToBillCountString));
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public bool ShowAppointments
        {
            get => _showAppointments;
            set
            {
                if (_showAppointments == value)
                {
                    return;
                }

                _showAppointments = value;
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value))
                {
                    return;
                }

                _errorMessage = value;
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public bool IsFormatOk
        {
            get => _isFormatOk;
            set
            {
                if (_isFormatOk == value)
                {
                    return;
                }

                _isFormatOk = value;
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public string ToBillCountString => ToBillCount == 0 ? "Aucune séance à facturer" : ToBillCount == 1 ? "Une séance à facturer" : $"{ToBillCount} séances à facturer";

        [JsonIgnore]
        public int? Count
        {
            get => _count;
            set
            {
                if (_count == value)
                {
                    return;
                }

                _count = value;
                RaisePropertyChanged(nameof(CountString));
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public string CountString => Count != 0 ? $" sur {Count}" : string.Empty;


        /// <summary>
        /// Counts the selected entries in AppointmentPrescriptions, which must be set first because
        /// Count throws on a null source. The setter then refreshes ToBillCountString. Nothing here
        /// watches an entry's IsSelected, so call this again after toggling any entry.
        /// </summary>
        public void UpdateToBillCount()
        {
            ToBillCount = AppointmentPrescriptions.Count(x => x.IsSelected);
        }
    }
}
