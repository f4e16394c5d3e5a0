/*
 * Holds one record of twelve indexed values: a number, a date, a type code, then integer amount,
 * quantity, unit price, base, rate and two reimbursable amounts, a QualificatifDepense and a final
 * integer amount.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Enums;

internal class PrestationIfd
{
    [DataMapping(0)]
    public int NumeroPrestationIfd { get; set; }
    
    /// <summary>
    /// Kept as a plain string with no DateTimeFormat, unlike the date fields of the Vitale models.
    /// </summary>
    [DataMapping(1)]
    public string DateDeplacement { get; set; }
    
    [DataMapping(2)]
    public string CodePrestationTypeIfd { get; set; }
    
    [DataMapping(3)]
    public int MonTantIfd { get; set; }
    
    [DataMapping(4)]
    public int QuantiteIfd { get; set; }
    
    [DataMapping(5)]
    public int PrixUnitaireIfd { get; set; }
    
    [DataMapping(6)]
    public int BaseRemboursementIfd { get; set; }
    
    [DataMapping(7)]
    public int TauxApplicableIfd { get; set; }
    
    [DataMapping(8)]
    public int MontantRemboursableAmo { get; set; }
    
    [DataMapping(9)]
    public int MontantTheoriqueRemboursableAMC { get; set; }
    
    [DataMapping(10)]
    public QualificatifDepense QualificatifDepense { get; set; }
    
    [DataMapping(11)]
    public int MontantMajorationTicketModerateurRestantACahrgeAssure { get; set; }
}
