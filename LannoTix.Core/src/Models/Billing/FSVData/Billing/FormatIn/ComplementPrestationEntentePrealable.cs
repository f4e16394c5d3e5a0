using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

/// <summary>
/// Prior-agreement complement; NumeroPrestation ties it to a service in the same invoice.
/// </summary>
internal class ComplementPrestationEntentePrealable
{
    /// <summary>
    /// Indicateur de liaison avec un acte technique AMO présent dans la facture
    /// </summary>
    [DataMapping(0)]
    public int NumeroPrestation { get; set; }

    /// <summary>
    /// Code Accord Ente Préalable
    /// Valeur: R_162
    /// </summary>
    [DataMapping(1)]
    public CodeAccordEntentePrealable CodeAccordEntentePrealable { get; set; }

    /// <summary>
    /// Date d’envoi à l’assurance maladie de la 
    /// demande d’entente préalable
    /// </summary>
    [DataMapping(2)]
    public string DateEnvoi { get; set; }

    /// <summary>
    /// Identification de l’Entente Préalable
    /// </summary>
    [DataMapping(3)]
    public int IdentificationEntentePrealable { get; set; }
}
