using AdriServiceReference;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Mobile.Core.Views;
using Newtonsoft.Json;
using Calnotia.Billing.Models.Beneficiary;
using System;

namespace LannoTix.Core.Models.Billing.Facturation.BeneficiaireDeSoins
{
    // situation administrative de l’assuré AMO issue de l’attestation de droit AMO
    internal class BsSituationAdministrativeAmo : PropertyNotification
    {
        /// <summary>
        /// Holds birth rank, quality and attending-physician flag taken from the card identity or
        /// the rights service.
        /// </summary>
        public BsSituationAdministrativeAmo()
        {
        }

        public BsSituationAdministrativeAmo(VitaleIdentite beneficiaire)
        {
            RangDeNaissance = beneficiaire.RangNaissance;
            CodeQualite = beneficiaire.Qualite;
            CodeExistenceMedecinTraitant = beneficiaire.DonneesRufAmo;
        }
        
        public BsSituationAdministrativeAmo(SituationAdministrativeAMO_SE_INFO_ADR situationAdministrativeAMO)
        {
            // Unparsable rank or quality leaves 0 and default(Qualite); the integer is cast
            // straight to Qualite, so an undefined number stays as that raw value.
            if (int.TryParse(situationAdministrativeAMO.RangDeNaissance, out var rangDeNaissance)) RangDeNaissance = rangDeNaissance;
            if (int.TryParse(situationAdministrativeAMO.CodeQualite, out var codeQualite)) CodeQualite = (Qualite) codeQualite;
            CodeExistenceMedecinTraitant = situationAdministrativeAMO.CodeExistenceDeclarationdeMTt;
        }

        // Rang de naissance de l’assuré
        private int _rangDeNaissance;
        
        [JsonProperty(PropertyName = "a")]
        public int RangDeNaissance
        {
            get => _rangDeNaissance;
            set
            {
                if (RangDeNaissance == value) return;
                _rangDeNaissance = value;
                RaisePropertyChanged(nameof(RangDeNaissance));
            }
        }

        // Qualité de l’assuré
        private Qualite _codeQualite;
        
        [JsonProperty(PropertyName = "b")]
        public Qualite CodeQualite
        {
            get => _codeQualite;
            set
            {
                if (CodeQualite == value) return;
                _codeQualite = value;
                RaisePropertyChanged(nameof(CodeQualite));
            }
        }

        // valeurs possibles pour l’élément est l’existence du médecin traitant
        // '0' : il n’existe pas de déclaration, le patient n’est pas rattaché à un médecin traitant sur la période interrogée
        // '1' : il existe au moins une déclaration de médecin traitant, le patient est donc rattaché à un médecin traitant sur la période interrogée.
        private string _codeExistenceMedecinTraitant;
        
        /// <summary>
        /// Kept as a string so the '0' and '1' codes pass through unchanged; null is allowed.
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public string CodeExistenceMedecinTraitant
        {
            get => _codeExistenceMedecinTraitant;
            set
            {
                // Ordinal comparison: codes are compared byte for byte, without culture or case
                // rules.
                if (string.Equals(CodeExistenceMedecinTraitant, value, StringComparison.Ordinal)) return;
                _codeExistenceMedecinTraitant = value;
                RaisePropertyChanged(nameof(CodeExistenceMedecinTraitant));
            }
        }
    }
}
