/*
 * Holds the card holder's identity as eight indexed values: card type, national identification
 * type, number and key, civility, surname, first name and card category.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Physicians;

internal class TitulairePS
{
    [DataMapping(0)]
    public TypeCartePS TypeCartePS { get; set; }
    
    [DataMapping(1)]
    public TypeIdentificationNationale TypeIdentificationNationale { get; set; }
    
    [DataMapping(2)]
    public string NumeroIdentificationNational { get; set; }
    
    [DataMapping(3)]
    public byte CleNumeroIdentificationNational { get; set; }
    
    [DataMapping(4)]
    public CodeCivilite CodeCivilite { get; set; }
    
    [DataMapping(5)]
    public string NomPS { get; set; }
    
    [DataMapping(6)]
    public string PrenomPS { get; set; }
    
    /// <summary>
    /// The only member here flagged IsEnumByName.
    /// </summary>
    [DataMapping(7, IsEnumByName = true)]
    public CategorieCarte CategorieCarte { get; set; }
}
