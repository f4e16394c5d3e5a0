namespace LannoTix.Core.Models.Vega;

/// <summary>
/// Table batordo
/// </summary>
public class VegaTreatment
{
    public string NumOrdo { get; set; }

    /// <summary>
    /// Référence patient
    /// </summary>
    public string RefBenef { get; set; }

    /// <summary>
    /// Référence généraliste
    /// </summary>
    public string RefPs { get; set; }

    public bool IsArchive { get; set; }

    public DateTime PrescriptionDate { get; set; }

    public string CotationQuote { get; set; }

    /// <summary>
    /// Three ratio columns kept as raw integers as they are read.
    /// </summary>
    public int Ratio1610 { get; set; }
    public int Ratio1620 { get; set; }
    public int Ratio1630 { get; set; }
}
