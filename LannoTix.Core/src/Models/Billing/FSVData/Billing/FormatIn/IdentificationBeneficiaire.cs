/*
 * Builds the beneficiary identification block from Vitale card data. The carrier type, national
 * registration number and key come from VitaleDonneesAssure. The birth date, birth rank and
 * quality come from the given VitaleBeneficiaire's identity. The ALD and situation codes are taken
 * from the beneficiary's first coverage period when one exists, and stay null otherwise.
 */
using System.Linq;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Calnotia.Billing.Models.Beneficiary;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn
{
    internal class IdentificationBeneficiaire
    {
        public IdentificationBeneficiaire()
        {
        }

        /// <summary>
        /// PeriodesCodeCouverture must not be null, because FirstOrDefault throws
        /// ArgumentNullException on a null source; an empty sequence simply yields null.
        /// CodePresentationCarnetMedical is not set here and keeps the char default '\0'.
        /// </summary>
        public IdentificationBeneficiaire(VitaleDonneesAssure vitaleDonneesAssure, VitaleBeneficiaire vitaleBeneficiaire)
        {
            IdentificationPorteurDeCarte = vitaleDonneesAssure.IdentificationPorteurDeCarte;
            NumeroNationalImmatriculation = vitaleDonneesAssure.NumeroNationalImmatriculation;
            CleNir = vitaleDonneesAssure.CleNir;
            DateNaissance = vitaleBeneficiaire.Identite.DateNaissance;
            RangNaissance = vitaleBeneficiaire.Identite.RangNaissance;
            Qualite = vitaleBeneficiaire.Identite.Qualite;

            var periode = vitaleBeneficiaire.PeriodesCodeCouverture.FirstOrDefault();

            if (periode != null)
            {
                CodeAld = periode.CodeAld;
                CodeSituation = periode.CodeSituation;
            }
        }

        [DataMapping(0, IsEnumByName = true)]
        public TypeIdentificationPorteurCarte IdentificationPorteurDeCarte { get; set; }

        [DataMapping(1)]
        public string NumeroNationalImmatriculation { get; set; }

        [DataMapping(2)]
        public string CleNir { get; set; }

        [DataMapping(3, DateTimeFormat = "AAAAMMJJ0000")]
        public string DateNaissance { get; set; }

        [DataMapping(4)]
        public int RangNaissance { get; set; }

        [DataMapping(5)]
        public Qualite Qualite { get; set; }

        [DataMapping(6)]
        public int? CodeAld { get; set; }

        [DataMapping(7, Length = 4)]
        public int? CodeSituation { get; set; }

        /// <summary>
        /// Indicateur de demande de la présentation du Carnet Médical 
        /// </summary>
        [DataMapping(8)]
        public char CodePresentationCarnetMedical { get; set; }



    }
}
