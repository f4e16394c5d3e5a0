/*
 * Holds a single opposition-list reference string and carries no DataMapping attribute.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    internal class ListeOppositionCarteVitale
    {
        public string ReferenceListeOpposition { get; set; }
    }
}
