/*
 * Holds a mutual rights period as start and end date strings.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitalePeriodeDroitMutuelle
{
    [DataMapping(0, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateDebutDroitMutuelle { get; set; }
    
    [DataMapping(1, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateFinDroitMutuelle { get; set; }
}
