/*
 * Groups the invoice formatting output into four parts: Fse, FseVisite, Dre and DreVisite. Each
 * part is tagged by GroupId 150, 152, 160 or 162 rather than by a positional index.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Billing.FormatOut;

namespace LannoTix.Core.Models.Billing.FSVData.Billing;

internal class SortieFormaterFacture
{
    [DataMapping(GroupId = 150)] 
    public Fse Fse { get; set; }
    
    [DataMapping(GroupId = 152)]
    public FseVisite FseVisite { get; set; }
    
    [DataMapping(GroupId = 160)]
    public Dre Dre { get; set; }
    
    [DataMapping(GroupId = 162)]
    public DreVisite DreVisite { get; set; }
}
