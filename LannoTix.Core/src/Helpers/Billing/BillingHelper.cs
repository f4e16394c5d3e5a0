/*
 * Builds the invoice input for one prescription booking. PrepareFormat resets the booking's error
 * state and fills the invoice header from the practitioner info, the beneficiary's Vitale data and
 * the prescription. It then builds one prestation per appointment prescription through
 * ComputePrestations and ComputePrestation, and finally sums them in ComputeTotal. All amounts are
 * integer cents. MultiplyCents scales a cent amount by a factor written in hundredths (752 for
 * 7,52, 60 for 60 %) and rounds the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Models.Billing.FSVData.Billing;
using LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Interfaces.Api;
using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Helpers.Billing;

/// <summary>
/// Voir l'annexe B (Interface FSVh) du guide d'intégration pour naviguer dans un FSV ou FSE.
/// </summary>
class BillingHelper
{
    /// <summary>
    /// Unit price of the key letter, in cents. It is both the PrixUnitaire of each prestation and
    /// the base that the coefficient multiplies.
    /// </summary>
    public const int LettreClef = 215;      // 2,15 €

    public static EntreeFormaterFacture PrepareFormat(
        InfoPS infoPs, PrescriptionBooking prescriptionBooking)
    {
        // The clock comes from the resolved IDateTimeService, so the invoice date
        // (DateElaborationFacture) follows that service rather than the system time.
        var now = MobileUnity.Resolve<IDateTimeService>().Now;

        // Initialise le message d'erreur
        prescriptionBooking.ErrorMessage     = null;
        // The booking is marked as not formatted before any work is done. Nothing in this method
        // sets IsFormatOk back to true, so the caller owns the success state.
        prescriptionBooking.IsFormatOk       = false;

        var beneficiaire = prescriptionBooking.PatientBeneficiaire.BeneficiaireViewModel;
        var prescription = prescriptionBooking.Prescription;

        // Several values are fixed for every invoice: the invoice number, no third-party payment,
        // and the Vitale card as the justification piece. The Alsace-Moselle cast turns a true
        // indicator into 0 and a false one into 1.
        var factureIn = new EntreeFormaterFacture(
            infoPs,
            beneficiaire.VitaleDonneesAssure,
            beneficiaire.VitaleBeneficiaire)
        {
            PrescriptionPS = new PrescriptionPS(prescription.Prescriber, infoPs)
            {
                DatePrescriptionPS = prescription.PrescriptionDate?.ToVitaleString(),
            },
            IdentificationFacture = new IdentificationFacture
            {
                DateElaborationFacture = now.ToVitaleString(),
                NumeroFacture = "001000001",
            },
            CadreRemboursement = new CadreRemboursement
            {
                CadreRemboursementEnum = CadreRemboursementEnum.PasDeTiersPayant
            },
            IdentificationPieceJustificativeAmo = new IdentificationPieceJustificativeAmo
            {
                NaturePieceJusticiative = NaturePieceJustificative.CarteVitale
            },
            NatureAssurance = new NatureAssurance(Calnotia.Billing.Models.Enums.NatureAssuranceType.AmoOuAmcSansTiersPayant)
            {
                IndicateurRegimeAlsaceMoselle = (IndicateurAlsaceMoselle)(beneficiaire.AlsaceMoselleIndicator ? 0 : 1),
            },
            Prestations = ComputePrestations(prescriptionBooking),
        };

        // Runs after the object initializer because ComputeTotal reads factureIn.Prestations,
        // which is only assigned inside that initializer.
        factureIn.TotalFacture = ComputeTotal(factureIn);

        return factureIn;
    }

    private static List<FacturePrestation> ComputePrestations(
        PrescriptionBooking prescriptionBooking)
    {
        var prescription = prescriptionBooking.Prescription;
        // Prestations keep the order of AppointmentPrescriptions. An empty list yields no
        // prestations, so every total is zero.
        var count        = prescriptionBooking.AppointmentPrescriptions.Count;
        var prestations  = new List<FacturePrestation>();

        for (var i = 0; i < count; i++)
        {
            var appointmentPrescription = prescriptionBooking.AppointmentPrescriptions[i];
            var prestation = ComputePrestation(
                i, prescription, appointmentPrescription);
            prestations.Add(prestation);
        }

        return prestations;
    }

    private static FacturePrestation ComputePrestation(
        int i,
        Calnotia.Billing.Interfaces.IPrescription prescription,
        Models.Db.AppointmentPrescription appointmentPrescription)
    {
        var appointment             = appointmentPrescription.Appointment;
        var coefficient             = 752;                          // coefficient 7,52 pour un examen
        // Traced: MultiplyCents(215, 752) gives 215 * 752 / 100 = 1616,8, which rounds to 1617
        // cents.
        var montantHonoraires       = MultiplyCents(LettreClef, coefficient);   // 7,52 * 2,15 = 16,17 €
        // Used with the fee below. MultiplyCents(1617, 60) gives 970,2, which rounds to 970 cents
        // reimbursable by AMO.
        var tauxApplicable          = 60;                           // 60% pour une Radiologie.

        var prestation = new PrestationDetail
        {
            NumeroPrestation            = i + 1, // PrestationDetail.NumeroPrestation correspondra avec le champ NumPrestation des blocs 507x.
            DateExecution               = appointment.StartDateTime.ToVitaleString(),
            LieuExecution               = prescription.Place.GetValueOrDefault(),
            CodePrestation              = "RAM",                                // Radiologie
            CodeComplementPrestation    = appointmentPrescription.Complement,
            MontantHonoraires           = montantHonoraires,                    // montant total des honoraires du prestation détaillée exécutée.
            Coefficient                 = coefficient,                          // 752 correspond au coefficient 7,52
            Quantite                    = 1,                                    // Quantité des honoraires.
            Denombrement                = 1,                                    // Dénombrement des honoraires.
            PrixUnitaire                = LettreClef,                           // Prix unitaire des honoraires.
            BaseRemboursement           = montantHonoraires,                    // Montant pris en compte pour le remboursement des honoraires (en l’absence de règle de plafonnement, correspond au Montant d’honoraires).
            TauxApplicablePrestation    = tauxApplicable,                       // Taux de remboursement à appliquer pour la prestation détaillée (0 à 100).
            MontantRemboursableAmo      = MultiplyCents(montantHonoraires, tauxApplicable), // Montant remboursable obligatoire pour la prestation détaillée (exprimé en centimes d’euros).
        };

        var facturePrestation = new FacturePrestation
        {
            PrestationDetail = prestation
        };

        return facturePrestation;
    }

    /// <summary>
    /// Multiplie les centimes et arroudit la valeur.
    /// </summary>
    public static int MultiplyCents(int a, int b)
    {
        // The division uses decimal, so the fraction survives until rounding. Halves go away from
        // zero: MultiplyCents(1, 50) gives 0,5, which becomes 1. The product a * b is still
        // computed as an int before the conversion.
        return (int)Math.Round(a * b / 100M, MidpointRounding.AwayFromZero);
    }

    private static TotalFacture ComputeTotal(EntreeFormaterFacture factureIn)
    {
        // Only the invoiced and AMO-reimbursable amounts are summed from the prestations. The
        // patient share and both AMC totals are always 0.
        var count = factureIn.Prestations.Count;
        var totalFacture = new TotalFacture
        {
            NombrePrestations                   = count,
            TotalMontantsFactures               = factureIn.Prestations.Sum(x => x.PrestationDetail.MontantHonoraires),
            TotaleRemboursableAmo               = factureIn.Prestations.Sum(x => x.PrestationDetail.MontantRemboursableAmo),
            TotalParticipationAssure            = 0,
            TotalTheoriqueRemboursableAmc       = 0,
            TotalRemboursableAmc                = 0,
        };

        return totalFacture;
    }
}
