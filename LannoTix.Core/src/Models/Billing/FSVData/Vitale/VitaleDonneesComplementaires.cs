/*
 * Holds twelve indexed values about complementary cover: identifiers, an AMC treatment indicator,
 * a validity period, routing and domain data, and associated services. Dates stay as strings that
 * carry a DateTimeFormat for the mapper.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleDonneesComplementaires
{
    [DataMapping(0)]
    public string NumeroDeComplementaireB2 { get; set; }
    
    [DataMapping(1)]
    public string NumeroDeComplementaireEdi { get; set; }
    
    [DataMapping(2)]
    public string NumeroAdherentAMC { get; set; }
    
    /// <summary>
    /// An int with a fixed Length of 2, the only sized member here.
    /// </summary>
    [DataMapping(3, Length = 2)]
    public int IndicateurdeTraitementAMC { get; set; }
    
    [DataMapping(4, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateDebutValidite { get; set; }
    
    [DataMapping(5, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateFinValidite { get; set; }
    
    [DataMapping(6)]
    public string CodeRoutageAMC { get; set; }
    
    [DataMapping(7)]
    public string IdentifiantHote { get; set; }
    
    [DataMapping(8)]
    public string NomDomaineAMC { get; set; }
    
    [DataMapping(9)]
    public string CodeAiguillageSTS { get; set; }
    
    [DataMapping(10)]
    public string TypeServicesAssocies { get; set; }
    
    [DataMapping(11)]
    public string ServicesAssociesAuContrat { get; set; }
}
