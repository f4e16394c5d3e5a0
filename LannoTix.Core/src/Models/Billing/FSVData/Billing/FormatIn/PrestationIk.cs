namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1630 : indemnités kilométriques d'une prestation. Rien ne le remplit encore, il n'est
    /// donc jamais écrit.
    /// </summary>
    internal class PrestationIk
    {
    }
}
