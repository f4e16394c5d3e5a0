namespace LannoTix.Core.Models.Vega;

/// <summary>
/// Table batfsafse
/// </summary>
public class VegaPayment
{
    /// <summary>
    /// Matches the nullable VegaSession.NumFse, which stays null while a session has no invoice.
    /// </summary>
    public int NumFse { get; set; }
    public string RefPs { get; set; }

    /// <summary>
    /// Date de création de la facture.
    /// </summary>
    public DateTime DateFse { get; set; }
}
