/*
 * Ties a practice-location identifier string to a prestation number, as DataMapping fields 0 and
 * 1.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class ComplementPrestationLieuExercice
{
    [DataMapping(0)]
    public int NumeroPrestation { get; set; }

    [DataMapping(1)]
    public string IdentifiantLieuExercice { get; set; }
}
