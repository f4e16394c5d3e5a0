namespace LannoTix.Core.Models.Vega;

/// <summary>
/// Table batact
/// </summary>
public class VegaInvoice
{
    /// <summary>
    /// Référence généraliste
    /// </summary>
    public string RefPs { get; set; }

    /// <summary>
    /// String key that VegaSessionAppointmentRelation.NumSeance refers to.
    /// </summary>
    public string NumSeance { get; set; }

    public string TreatmentCode { get; set; }

    /// <summary>
    /// Coefficient
    /// </summary>
    public int TreatmentCoefficient { get; set; }

    public string RatioCode { get; set; }

    /// <summary>
    /// Price and BasePrice are integers; the ratio below is stated in cents, so the same unit may
    /// apply.
    /// </summary>
    public int Price { get; set; }

    public int BasePrice { get; set; }

    /// <summary>
    /// Pourcentage de la base prise en charge par la sécurité sociale. En centimes d'euros.
    /// </summary>
    public int SocialSecurityRatio { get; set; }
}
