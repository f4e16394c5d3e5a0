/*
 * Beneficiary display rules: the text for the AMO rights period, when to offer a birth-date
 * century correction, and whether a situation code is an Alsace-Moselle one.
 */
using System;
using Calnotia.Billing.Helpers;
using Calnotia.Billing.Models.Beneficiary;
using Calnotia.Billing.Models.Enums;

namespace Calnotia.Billing.RG;

class RgBeneficiaireDeSoins
{
    public static string? DroitAmoString(BillingDroitAmo? periodeDroitAmo, CodeRegime? codeRegime, string codeGestion)
    {
        // A null period or a null regime gives null.
        if (periodeDroitAmo != null && codeRegime != null)
        {
            // CFE, and the general regime only when codeGestion is "70", need both dates and give
            // null without them; every other regime gives the generic text.
            switch (codeRegime)
            {
                case CodeRegime.CFE:
                case CodeRegime.RégimeGénéral when codeGestion == "70":
                    if (periodeDroitAmo.DateDebutAmo != null && periodeDroitAmo.DateFinAmo != null)
                    {
                        var start = periodeDroitAmo.DateDebutAmo.Value;
                        var end = periodeDroitAmo.DateFinAmo.Value;
                        return $"Droits AMO du {start:dd/MM/yyyy} au {end:dd/MM/yyyy}";
                    }
                    return null;
                default:
                    return "Droits AMO ouverts";
            }
        }
        return null;
    }

    /// <summary>
    /// Show month/day and century correction.
    /// </summary>
    public static bool ShowBirthdateCenturyCorrection(VitaleMedium medium, Qualite qualite, DateTime now,
        DateTime birthdate)
        => medium == default && birthdate.GetAge(now) <= 16 && qualite != Qualite.Enfant;

    /// <summary>
    /// 105,106,107,108,109,110,205,206,207,225,226 or 227 correspond to people living in Alsace or Moselle
    /// </summary>
    internal static bool? SetAlsaceMoselleIndicator(string? codeSituation)
    {
        if (string.IsNullOrEmpty(codeSituation))
        {
            return false;
        }

        try
        {
            // Non-numeric text gives null and empty text gives false; a number too large for int
            // throws OverflowException, which is not caught here.
            return SetAlsaceMoselleIndicator(int.Parse(codeSituation));
        }
        catch (FormatException)
        {
            return null;
        }
    }

    internal static bool SetAlsaceMoselleIndicator(int? codeSituationInt)
    {
        // The ranges are inclusive; a null code matches no pattern and gives false.
        if (codeSituationInt is >= 105 and <= 110 or >= 205 and <= 207 or >= 225 and <= 227)
        {
            return true;
        }

        return false;
    }
}
