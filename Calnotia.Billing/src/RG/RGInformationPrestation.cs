/*
 * Validation rules for billing a prescription: check-digit tests for the social security number
 * and for RPPS and billing identifiers, and checks on prescriber data and on the order of birth,
 * prescription, execution and billing dates. The validators append French messages to the caller's
 * list and return true only when that list ends up empty. Messages already in the list before the
 * call therefore also make them return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calnotia.Billing.Interfaces;
using Calnotia.Billing.Models.Enums;

namespace Calnotia.Billing.RG;

class RGInformationPrestation
{
    /// <summary>
    /// Validation de la clé du nir
    /// </summary>
    internal static bool IsCleNirValid(string? nir, string? cle)
    {
        if (string.IsNullOrEmpty(nir) || string.IsNullOrEmpty(cle))
        {
            return false;
        }

        // Spaces are removed first, then the Corsican department codes 2A and 2B become 19 and 18
        // so the whole number parses.
        nir = nir.Replace(" ", "").Replace("2A", "19").Replace("2B", "18");
        double ss;
        int keySs;
        try
        {
            // Only FormatException is caught; a key too large for int throws OverflowException to
            // the caller.
            ss = double.Parse(nir);
            keySs = int.Parse(cle);
        }
        catch (FormatException)
        {
            return false;
        }

        // The key is 97 minus the number modulo 97; for nir 100, 100 % 97 = 3, which gives key 94.
        double module = ss % 97;
        var code = (int)(97 - module);
        return code == keySs;
    }

    internal static bool IsCleRPPSValid(string? rpps, string? cle)
    {
        if (string.IsNullOrEmpty(rpps) || string.IsNullOrEmpty(cle))
        {
            return false;
        }

        // Applies the same space and Corsican replacements as the NIR check, then a Luhn-style sum
        // over the identifier alone.
        rpps = rpps.Replace(" ", "").Replace("2A", "19").Replace("2B", "18");
        int keyRpps;
        var sum = 0;
        try
        {
            for (var i = 0; i < rpps.Length; i++)
            {
                // Walks from the rightmost character. Even positions count once and odd positions
                // count double; doubled values are digit-summed.
                var rppsChar = rpps[rpps.Length - i - 1];
                // Letters map to their alphabet position through % 32, so 'A' (65) gives 1; other
                // non-digit characters are mapped the same way rather than rejected.
                var rppsInt = char.IsDigit(rppsChar) ? int.Parse(rppsChar.ToString()) : rppsChar % 32;
                // A doubled 7 gives 14, which is added as 1 + 4 = 5.
                sum += i % 2 == 0 ? rppsInt : rppsInt * 2 / 10 + rppsInt * 2 % 10;
            }

            keyRpps = int.Parse(cle);
        }
        catch (FormatException)
        {
            return false;
        }

        // (10 - sum%10) % 10 gives 0 when sum%10 is 0. For example, sum 23 gives 7, and sum 30
        // gives 0.
        sum = (10 - sum % 10) % 10;
        return sum == keyRpps;
    }

    internal static bool Ip01InformationFactureValidation(IPrescription prescription, DateTime facturationDate,
        DateTime? beneficiaryBirthDate, List<string> errors)
    {
        if (beneficiaryBirthDate == null)
        {
            errors.Add("Date de naissance manquante");
        }

        PrescriberValidation(prescription.Prescriber, errors);

        var pDate = prescription.PrescriptionDate;
        if (pDate == null)
        {
            errors.Add("Saisissez la date de la prescription");
        }
        else
        {
            if (pDate > facturationDate)
            {
                errors.Add("La date de prescription doit être antérieure à la date de facturation.");
            }

            // With no birth date this lifted comparison is false, so no second message is added.
            if (pDate < beneficiaryBirthDate)
            {
                errors.Add(
                    "La date de prescription doit être postérieure à la date de naissance du bénéficiaire des soins.");
            }
        }

        return !errors.Any();
    }

    internal static bool Ip02_08InformationExecutionPrestationValidation(IPrescription prescription,
        DateTime dateExecution, DateTime facturationDate,
        DateTime? beneficiaryBirthDate, List<string> errors)
    {
        if (dateExecution.Date > facturationDate.Date)
        {
            errors.Add(
                $"La date d'exécution ({dateExecution:d MMMM yyyy}) doit être antérieure à la date de facturation ({facturationDate:d MMMM yyyy}).");
        }

        // Billing on 2024-05-10 gives a limit of 2022-02-10; an execution on or before that day is
        // rejected.
        var ds = facturationDate.AddYears(-2).AddMonths(-3);
        if (dateExecution.Date <= ds)
        {
            errors.Add(
                $"La date d'exécution ne doit pas être antérieure de plus de 2 ans et 3 mois ({ds:d MMM yyyy}) à la date de facturation ({facturationDate:d MMMM yyyy}).");
        }

        if (prescription.PrescriptionDate != null)
        {
            var prescriptionDate = prescription.PrescriptionDate.Value.Date;
            // The prescription's day is compared with dateExecution including its time, so a
            // prescription on the same day passes.
            if (prescriptionDate > dateExecution)
            {
                errors.Add(
                    $"La date d'exécution ({dateExecution:d MMMM yyyy}) doit être postérieure à la date de la prescription ({prescriptionDate:d MMMM yyyy}).");
            }
        }

        if (beneficiaryBirthDate != null)
        {
            var beneficiaryBirthDateDate = beneficiaryBirthDate.Value.Date;
            if (beneficiaryBirthDateDate > dateExecution)
            {
                errors.Add(
                    $"La date d'exécution ({dateExecution:d MMMM yyyy}) doit être postérieure à la date de naissance du bénéficiaire des soins ({beneficiaryBirthDateDate:d MMMM yyyy}).");
            }
        }

        return !errors.Any();
    }

    public static List<string> PrescriberValidation(IPrescriber? prescriber, List<string>? errors = null)
    {
        // Callers may omit the list; the same list is returned either way.
        errors ??= new List<string>();
        // A null prescriber yields one message and skips the key and specialty checks.
        if (prescriber is null)
        {
            errors.Add("Le prescripteur n'est pas défini");
            return errors;
        }

        if (!IsCleRPPSValid(prescriber.IdentificationFacturationPrescripteur,
                prescriber.CleFacturationPrescripteur))
        {
            errors.Add("Clé facturation invalide");
        }

        if (!IsCleRPPSValid(prescriber.Rpps, prescriber.CleRPPSPrescripteur))
        {
            errors.Add("Clé RPPS invalide");
        }

        if (prescriber.CodeExercicePrescripteur is CodeExercice.S or CodeExercice.B)
        {
            if (prescriber.CodeSpecialiteSalarie == CodeSpecialite.Aucune)
            {
                errors.Add("Précisez la spécialité du prescripteur");
            }
        }

        return errors;
    }
}
