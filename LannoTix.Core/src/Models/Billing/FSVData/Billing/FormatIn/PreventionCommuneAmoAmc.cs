namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 2030 : prévention commune AMO/AMC d'une prestation. Rien ne le remplit encore, il
    /// n'est donc jamais écrit.
    /// </summary>
    internal class PreventionCommuneAmoAmc
    {
    }
}
