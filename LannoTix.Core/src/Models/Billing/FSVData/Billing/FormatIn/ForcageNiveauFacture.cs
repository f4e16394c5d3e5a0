using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

/// <summary>
/// Invoice-level overrides; indexes 0 and 1 hold the AMO and AMC flags as single characters.
/// </summary>
internal class ForcageNiveauFacture
{
    /// <summary>
    /// Indicateur de forçage de l’Assurance Maladie Obligatoire (AMO) au niveau de la facture et autorisation de remboursement par l’Assurance Maladie Obligatoire (AMO).
    /// Code retournée par la CPS à définir
    /// </summary>
    [DataMapping(0)]
    public char IndicateurForcageAmoNiveauFacture { get; set; }

    /// <summary>
    /// Indicateur de forçage de l’Assurance Maladie Complémentaire (AMC) au niveau de la facture et autorisation de remboursement de l’Assurance Maladie Complémentaire (AMC).
    /// </summary>
    [DataMapping(1)]
    public char IndicateurForcageAmcNiveauFacture { get; set; }

    /// <summary>
    /// Version référentiel électronique en Sécurisation de la Relation Tarifaire (SRT)
    /// valeur etat vierge
    /// </summary>
    [DataMapping(2)]
    public string VersionReferentielElectroniqueSrt { get; set; }
}
