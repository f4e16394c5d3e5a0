using Calnotia.Billing.Helpers;

namespace Calnotia.Billing.Models.Enums
{
    /// <summary>
    /// ToComplete is zero, so a default or unset status means billing must still be completed,
    /// never Ready; keep this member order.
    /// </summary>
    public enum PrescriptionStatus
    {
        /// <summary>
        /// Code Objet Métier = AFacturer
        /// Code Objet = 0
        /// Libellé = « Facturation à compléter »
        /// </summary>
        [EnumDescription("Facturation à compléter")]
        ToComplete,
        
        /// <summary>
        /// Code Objet Métier = PretÀFacturer
        /// Code Objet = 1
        /// Libellé = « Prêt à facturer »
        /// </summary>
        [EnumDescription("Prêt à facturer")]
        Ready,
    }
}
