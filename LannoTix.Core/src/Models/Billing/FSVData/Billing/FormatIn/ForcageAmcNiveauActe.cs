/*
 * Pairs a prestation number with a one-character AMC forcing indicator, as DataMapping fields 0
 * and 1.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class ForcageAmcNiveauActe
{
    [DataMapping(0)]
    public int NumeroPrestation { get; set; }

    [DataMapping(1)]
    public char IndicateurForcageAmc { get; set; }
}
