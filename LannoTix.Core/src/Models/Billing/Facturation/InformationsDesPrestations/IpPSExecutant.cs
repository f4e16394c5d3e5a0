/*
 * Groups the billing identifiers of a salaried executing health professional: billing number and
 * key, specialty, tariff zone, convention and caisse codes, RPPS number and key, and structure
 * number.
 */
namespace LannoTix.Core.Models.Billing.Facturation.InformationsDesPrestations;

/// <summary>
/// Plain auto-properties with no base class, validation or JSON key attributes. Every value is an
/// unchecked string, null until set, and changing one raises no notification, even while the
/// instance sits inside an IpPrestation.
/// </summary>
class IpPSExecutant
{
    /// <summary>
    ///     23.3.2.3.2 NumeroDIdentificationDeFacturationDeLExécutantSalarié
    /// </summary>
    public string NuméroDIdentificationDeFacturationDeLExécutantSalarié { get; set; }

    /// <summary>
    ///     23.3.2.3.3 CléDuNuméroDIdentificationDeLExécutantSalarié
    /// </summary>
    public string CléDuNuméroDIdentificationDeLExécutantSalarié { get; set; }

    /// <summary>
    ///     23.3.2.3.4 CodeSpécialitéDeLExécutantSalarié
    /// </summary>
    public string CodeSpécialitéDeLExécutantSalarié { get; set; }

    /// <summary>
    ///     23.3.2.3.5 CodeZoneTarifaireDeLExécutantSalarié
    /// </summary>
    public string CodeZoneTarifaireDeLExécutantSalarié { get; set; }

    /// <summary>
    ///     23.3.2.3.6 CodeConventionnelDeLExécutantSalarié
    /// </summary>
    public string CodeConventionnelDeLExécutantSalarié { get; set; }

    /// <summary>
    ///     23.3.2.3.8 CodeCaisseDeLExécutantSalarié
    /// </summary>
    public string CodeCaisseDeLExécutantSalarié { get; set; }

    /// <summary>
    ///     23.3.2.3.9 NuméroRPPSDeLExécutantSalarié
    /// </summary>
    public string NuméroRPPSDeLExécutantSalarié { get; set; }

    /// <summary>
    ///     23.3.2.3.10 CléDuNuméroRPPSDeLExécutantSalarié = cléRPPS
    /// </summary>
    public string CléDuNuméroRPPSDeLExécutantSalarié { get; set; }

    /// <summary>
    ///     23.3.2.3.11 NuméroDeLaStructureDeLExécutantSalarié
    /// </summary>
    public string NuméroDeLaStructureDeLExécutantSalarié { get; set; }
}
