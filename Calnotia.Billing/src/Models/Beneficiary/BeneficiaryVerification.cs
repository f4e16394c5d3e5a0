namespace Calnotia.Billing.Models.Beneficiary;

internal class BeneficiaryVerification
{
    /// <summary>
    /// Show month/day and century correction.
    /// </summary>
    public bool ShowBirthdateCenturyCorrection { get; set; }
    
    public bool ShowAttestationForm { get; set; }
    
    /// <summary>
    /// 105,106,107,108,109,110,205,206,207,225,226 or 227 correspond to people living in Alsace or Moselle
    /// </summary>
    public bool ShowAlsaceMoselleIndicator { get; set; }
    
    public int BirthDateCentury { get; set; }
}
