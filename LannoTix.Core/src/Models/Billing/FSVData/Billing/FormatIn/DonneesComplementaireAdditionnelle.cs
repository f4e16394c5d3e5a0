/*
 * Holds three free-form strings as DataMapping fields 0 to 2. Unlike the per-prestation
 * complements, it has no NumeroPrestation field.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class DonneesComplementaireAdditionnelle
{
    [DataMapping(0)]
    public string NumeroOperateurReglementAmc { get; set; }

    [DataMapping(1)]
    public string ContexteConventionnellAmc { get; set; }

    [DataMapping(2)]
    public string ZoneSupplementaireCertifiee { get; set; }
}
