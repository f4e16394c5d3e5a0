/*
 * Holds an AMO service entry: an integer service code with start and end date strings.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleServiceAMOFamille
{
    [DataMapping(0)]
    public int CodeServiceAMO { get; set; }
    
    [DataMapping(1, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateDebutAmo { get; set; }
    
    [DataMapping(2, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateFinAmo { get; set; }
}
