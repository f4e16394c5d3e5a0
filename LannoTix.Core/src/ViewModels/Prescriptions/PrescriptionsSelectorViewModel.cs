/*
 * Holds the prescriber and prescription choices for an appointment as bindable properties that
 * raise a change notification only when their value really changes. It can be filled from an
 * IAppointmentPrescriptionsEdit, written back to an IAppointmentPrescriptions with CopyTo, or
 * switched to a stored prescriber with SetPrescriber.
 */
using Mobile.Core.Views;
using LannoTix.Core.Interfaces.Api;
using System.Collections.Generic;
using System.Linq;

namespace LannoTix.Core.ViewModels.Prescriptions
{
    /// <summary>
    /// Classe pour la gestion des ordonnances
    /// </summary>
    public class PrescriptionsSelectorViewModel : PropertyNotification
    {
        private bool isPrescriberDefined;
        private bool isNewPrescriber;
        private PrescriberViewModel prescriber;
        private int prescriberId;
        private PrescriptionViewModel prescription;
        private bool isNewPrescription;
        /// <summary>
        /// CopyTo does not read this list; it derives the ids from the selected entries in
        /// Prescriptions.
        /// </summary>
        private List<int> prescriptionIds;
        private List<PrescriptionBooking> prescriptions;

        /// <summary>
        /// Starts with empty prescriber and prescription view models so that bindings and callers
        /// have objects to read.
        /// </summary>
        public PrescriptionsSelectorViewModel()
        {
            Prescriber = new PrescriberViewModel();
            Prescription = new PrescriptionViewModel();
        }

        /// <summary>
        /// IsPrescriberDefined follows whether the source has a prescriber. Prescriber is wrapped
        /// in a view model even when the source's prescriber is null.
        /// </summary>
        public PrescriptionsSelectorViewModel(IAppointmentPrescriptionsEdit model)
        {
            IsNewPrescriber = model.IsNewPrescriber;
            Prescriber = new PrescriberViewModel(model.Prescriber);
            IsPrescriberDefined = model.Prescriber != null;
            PrescriberId = model.PrescriberId;
            Prescription = new PrescriptionViewModel(model.Prescription);
            IsNewPrescription = model.IsNewPrescription;
            Prescriptions = model.Prescriptions;
        }

        public bool IsPrescriberDefined
        {
            get => isPrescriberDefined;
            set
            {
                if (isPrescriberDefined == value)
                {
                    return;
                }

                isPrescriberDefined = value;
                RaisePropertyChanged();
            }
        }

        public bool IsNewPrescriber
        {
            get => isNewPrescriber;
            set
            {
                if (isNewPrescriber == value)
                {
                    return;
                }

                isNewPrescriber = value;
                RaisePropertyChanged();
            }
        }

        public PrescriberViewModel Prescriber
        {
            get => prescriber;
            set
            {
                if (Equals(prescriber, value))
                {
                    return;
                }

                prescriber = value;
                RaisePropertyChanged();
            }
        }

        public int PrescriberId
        {
            get => prescriberId;
            set
            {
                if (prescriberId == value)
                {
                    return;
                }

                prescriberId = value;
                RaisePropertyChanged();
            }
        }

        public PrescriptionViewModel Prescription
        {
            get => prescription;
            set
            {
                if (Equals(prescription, value))
                {
                    return;
                }

                prescription = value;
                RaisePropertyChanged();
            }
        }

        public bool IsNewPrescription
        {
            get => isNewPrescription;
            set
            {
                if (isNewPrescription == value)
                {
                    return;
                }

                isNewPrescription = value;
                RaisePropertyChanged();
            }
        }

        public List<int> PrescriptionIds
        {
            get => prescriptionIds;
            set
            {
                if (Equals(prescriptionIds, value))
                {
                    return;
                }

                prescriptionIds = value;
                RaisePropertyChanged();
            }
        }

        public List<PrescriptionBooking> Prescriptions
        {
            get => prescriptions;
            set
            {
                if (Equals(prescriptions, value))
                {
                    return;
                }

                prescriptions = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Writes the current state into an appointment model, converting the view models back to
        /// their plain models.
        /// </summary>
        public void CopyTo(IAppointmentPrescriptions model)
        {
            model.IsNewPrescriber = IsNewPrescriber;
            model.Prescriber = Prescriber.ToPrescriber();
            // Uses the view model's Id, falling back to the stored PrescriberId when
            // Prescriber?.Id yields null.
            model.PrescriberId = Prescriber?.Id ?? PrescriberId;
            model.Prescription = Prescription.ToPrescription();
            model.IsNewPrescription = IsNewPrescription;
            // Only bookings flagged IsSelected are copied, so three bookings with the first and
            // third selected give those two ids. A null Prescriptions list gives an empty list,
            // not null.
            model.PrescriptionIds = Prescriptions?.Where(x => x.IsSelected).Select(x => x.Id).ToList() ?? new List<int>();
        }

        /// <summary>
        /// Makes a stored prescriber current: it is marked defined and not new, and its Id is
        /// copied into PrescriberId. The argument must not be null, because prescriber.Id is read.
        /// </summary>
        public void SetPrescriber(Models.Db.Prescriber prescriber)
        {
            IsPrescriberDefined = true;
            Prescriber = new PrescriberViewModel(prescriber);
            PrescriberId = prescriber.Id;
            IsNewPrescriber = false;
        }
    }
}
