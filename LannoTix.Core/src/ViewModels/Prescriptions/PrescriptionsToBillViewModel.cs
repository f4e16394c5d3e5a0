/*
 * Collects the prescriptions that still have appointments to bill for the patients of one or more
 * beneficiaries, and keeps the user's selections across refreshes. Each booking is checked against
 * billing rules, and the selected ones can be formatted through the Vitale service. Initialize
 * flattens the patients, refreshes the repositories, loads bookings per patient, copies selection
 * flags from the list it is replacing, publishes the new list and then verifies it. The
 * _isInitialized flag and the current Prescriptions list carry state between loads, so the first
 * load never restores selections. Format is a separate step that records a success flag or an
 * error message on each selected booking.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using LannoTix.Core.Helpers;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Billing;
using Mobile.Core.Helpers;
using Newtonsoft.Json;
using Calnotia.Billing.Models.Enums;
using Calnotia.Billing.RG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Core.ViewModels.Prescriptions;

internal class PrescriptionsToBillViewModel : ViewModelBase
{
    private List<PrescriptionBooking> _prescriptions = new();
    public List<PrescriptionBooking> Prescriptions
    {
        get => _prescriptions;
        set
        {
            if (Equals(_prescriptions, value))
            {
                return;
            }
            _prescriptions = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Set only by the constructors that take beneficiaries; after the parameterless constructor it
    /// stays null, and Initialize then ends with PatientBeneficiaries null.
    /// </summary>
    private readonly List<BeneficiaireViewModel> _beneficiaireViewModels;

    private List<PatientBeneficiaireViewModel> _patientBeneficiaries;
    public List<PatientBeneficiaireViewModel> PatientBeneficiaries
    {
        get => _patientBeneficiaries;
        set
        {
            if (Equals(_patientBeneficiaries, value))
            {
                return;
            }
            _patientBeneficiaries = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// A new Command is built on each read, and it always passes force = true on to both
    /// repositories' Refresh calls.
    /// </summary>
    public ICommand RefreshCommand => new Command(async () => await Initialize(true));

    public PrescriptionsToBillViewModel()
    {

    }

    public PrescriptionsToBillViewModel(BeneficiaireViewModel beneficiaireViewModel, InfoPS infoPs)
    {
        _infoPs = infoPs;
        _beneficiaireViewModels = new List<BeneficiaireViewModel>{ beneficiaireViewModel };
    }

    public PrescriptionsToBillViewModel(List<BeneficiaireViewModel> beneficiaireViewModels, InfoPS infoPs)
    {
        _infoPs = infoPs;
        _beneficiaireViewModels = beneficiaireViewModels;
    }

    private bool _isInitialized;
    public async Task Initialize(bool force)
    {
        try
        {
            IsRefreshing = true;
            // Null beneficiaries are dropped and their patients are flattened, so two
            // beneficiaries with 2 and 1 patients give 3 entries.
            PatientBeneficiaries = _beneficiaireViewModels?.Where(x => x != null).SelectMany(x => x.Patients).ToList();
            if (PatientBeneficiaries == null || !PatientBeneficiaries.Any())
            {
                // This return still runs the finally block, so the view model counts as
                // initialized and stops refreshing while Prescriptions keeps its old value.
                return;
            }

            var prescriptions = await GetPrescriptionBookings(force);
            // This has to run before Prescriptions is replaced, because it reads the previous list
            // to restore selections.
            UpdatePrescriptionBookingWithActual(prescriptions);
            Prescriptions = prescriptions;
            VerifyPrescriptions();
        }
        finally
        {
            // Set even when loading throws, so the next load will try to restore selections.
            _isInitialized = true;
            IsRefreshing = false;
        }
    }

    private readonly InfoPS _infoPs;

    private bool _isFormatOk;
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
    public void Format()
    {
        IsFormatOk = false;
        var vitaleService = MobileUnity.Resolve<IVitaleService>();

        // Each selected booking is formatted on its own, so one failure does not stop the others.
        foreach (var prescriptionBooking in Prescriptions.Where(x => x.IsSelected))
        {
            prescriptionBooking.AppointmentPrescriptions.ForEach(x => x.PrepareFormat());
            var entreeFormaterFacture = BillingHelper.PrepareFormat(_infoPs, prescriptionBooking);
            if (vitaleService.TryFormatFacture(entreeFormaterFacture, out var sortie))
            {
                prescriptionBooking.IsFormatOk = true;
            }
            else
            {
                // When an error code exists, the message has the form "message - (Erreur code)
                // diagnostic", then a blank line, then the solution and details; otherwise it is
                // the last message alone.
                prescriptionBooking.ErrorMessage = vitaleService.ErrorCode != null
                    ? $"{vitaleService.LastMessage} - " +
                      $"(Erreur {vitaleService.ErrorCode.Code}) {vitaleService.ErrorCode.Diagnostic}\r\n\r\n" +
                      $"{vitaleService.ErrorCode.Solution} {vitaleService.ErrorCode.Details} "
                    : vitaleService.LastMessage;
            }
        }
    }

    public void VerifyPrescriptions()
    {
        foreach (var prescriptionVm in Prescriptions)
        {
            VerifyPrescription(prescriptionVm);
        }
    }

    private async Task<List<PrescriptionBooking>> GetPrescriptionBookings(bool force)
    {
        var prescriptions = new List<PrescriptionBooking>();

        var prescriptionRepository = MobileUnity.Resolve<PrescriptionRepository>();
        var prescriberRepository = MobileUnity.Resolve<PrescriberRepository>();
        await prescriptionRepository.Refresh(force);
        // Both repositories are refreshed with the same force flag before the per-patient queries
        // run.
        await prescriberRepository.Refresh(force);

        foreach (var patientVm in PatientBeneficiaries)
        {
            var prescriptionsForPatient = await prescriptionRepository.AllForPatientWithAppointmentsToBill(patientVm.Patient.Id);
            // Each booking is tagged with the patient entry it came from; VerifyPrescription later
            // reads the patient's birth date through it.
            prescriptionsForPatient.ForEach(x => x.PatientBeneficiaire = patientVm);
            prescriptions.AddRange(prescriptionsForPatient);
        }
        return prescriptions;
    }

    private void UpdatePrescriptionBookingWithActual(List<PrescriptionBooking> prescriptions)
    {
        // On the first load there is nothing to restore, so the new bookings keep their default
        // selection.
        if (!_isInitialized || Prescriptions == null)
        {
            return;
        }

        foreach (var prescriptionBooking in prescriptions)
        {
            // Bookings are matched by Id, and any booking not in the previous list keeps its
            // defaults.
            var allSelected = Prescriptions.FirstOrDefault(x => x.Id == prescriptionBooking.Id);
            if (allSelected == null)
            {
                continue;
            }
            prescriptionBooking.IsSelected = allSelected.IsSelected;
            foreach (var appointmentPrescription in prescriptionBooking.AppointmentPrescriptions)
            {
                var ap = allSelected.AppointmentPrescriptions.FirstOrDefault(x => x.AppointmentId == appointmentPrescription.AppointmentId);
                if (ap != null)
                {
                    appointmentPrescription.IsSelected = ap.IsSelected;
                }
            }
            // Runs only after the flags are copied, so it sees the restored selection.
            prescriptionBooking.UpdateToBillCount();
        }
    }

    private static void VerifyPrescription(PrescriptionBooking prescriptionBooking)
    {
        // An empty list gets a single error and returns before Max, which throws on an empty
        // sequence.
        if (!prescriptionBooking.AppointmentPrescriptions.Any())
        {
            prescriptionBooking.Errors = new List<string> { "Aucune séance à facturer" };
            return;
        }
        // The latest appointment start is used, with its time dropped: starts on the 3rd at 10:00
        // and the 10th at 15:30 give the 10th at midnight.
        var endDateExecution = prescriptionBooking.AppointmentPrescriptions.Max(x => x.Appointment.StartDateTime).Date;

        var prescription = prescriptionBooking.Prescription;
        var patient = prescriptionBooking.PatientBeneficiaire.Patient;
        var erreurs = new List<string>();

        // One list is shared by every rule check and then becomes the booking's Errors.
        RGInformationPrestation.Ip01InformationFactureValidation(prescription, endDateExecution, patient.BirthDate, erreurs);

        foreach (var appointmentPrescription in prescriptionBooking.AppointmentPrescriptions)
        {
            // Each appointment is checked with its own start time against the common end date.
            RGInformationPrestation.Ip02_08InformationExecutionPrestationValidation(
                prescription,
                appointmentPrescription.Appointment.StartDateTime,
                endDateExecution,
                patient.BirthDate,
                erreurs);
        }
        prescriptionBooking.Errors = erreurs;
    }
}
