/*
 * Holds one coverage period: two date strings, a nullable CodeAld and a nullable CodeSituation
 * sized to length 4.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitalePeriodeCodeCouverture
{
    [DataMapping(0, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateDebutCouverture { get; set; }
    
    [DataMapping(1, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateFinCouverture { get; set; }

    [DataMapping(2)]
    public int? CodeAld { get; set; }
    
    [DataMapping(3, Length = 4)]
    public int? CodeSituation { get; set; }
}
