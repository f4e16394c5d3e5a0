/*
 * Holds six indexed strings about mutual cover: identification, effective guarantees, treatment
 * indicator, associated services and routing code.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleDonneesMutuelle
{
    [DataMapping(0)]
    public string IdentificationMutuelle { get; set; }
    
    [DataMapping(1)]
    public string GarantiesEffectives { get; set; }
    
    [DataMapping(2)]
    public string IndicateurTraitementMutuelle { get; set; }
    
    [DataMapping(3)]
    public string TypeServicesAssocies { get; set; }
    
    [DataMapping(4)]
    public string ServicesAssociesAuContrat { get; set; }
    
    [DataMapping(5)]
    public string CodeAiguillageSts { get; set; }
}
