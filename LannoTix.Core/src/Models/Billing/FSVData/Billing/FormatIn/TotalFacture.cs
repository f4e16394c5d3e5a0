/*
 * Six plain settable totals with no logic of their own: whoever builds the invoice computes them
 * from its prestation lines, from the count down to the complementary insurer's amount.
 */
using LannoTix.Core.Helpers.Billing;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    /// <summary>
    /// Groupe 1910 : totaux de la facture, en centimes d'euros.
    /// </summary>
    internal class TotalFacture
    {
        [DataMapping(0)]
        public int NombrePrestations { get; set; }

        [DataMapping(1)]
        public int TotalMontantsFactures { get; set; }

        [DataMapping(2)]
        public int TotaleRemboursableAmo { get; set; }

        [DataMapping(3)]
        public int TotalParticipationAssure { get; set; }

        [DataMapping(4)]
        public int TotalTheoriqueRemboursableAmc { get; set; }

        [DataMapping(5)]
        public int TotalRemboursableAmc { get; set; }
    }
}
