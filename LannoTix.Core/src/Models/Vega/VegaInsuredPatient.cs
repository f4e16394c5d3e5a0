namespace LannoTix.Core.Models.Vega;

/// <summary>
/// Table batbenef
/// </summary>
public class VegaInsuredPatient
{
    /// <summary>
    /// Integer here, while other Vega models hold RefBenef as a string.
    /// </summary>
    public int RefBenef { get; set; }

    /// <summary>
    /// Numéro de sécurité
    /// </summary>
    public string SocialSecurityIdentifier { get; set; }
}
