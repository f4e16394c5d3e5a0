/*
 * Holds the AMO family service attached to a beneficiary's rights: a service code with its start
 * and end dates. Each property raises a change notification when its value actually changes. One
 * constructor reads a Vitale record, assigning the code as given and converting the date strings
 * with ToDateTime. The other reads an AdriServiceReference record, parsing the code from a string
 * and taking the DateTime values directly.
 */
using System;
using AdriServiceReference;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Mobile.Core.Views;
using Newtonsoft.Json;
using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Models.Billing.Facturation.BeneficiaireDeSoins
{
    // Attestation de droits AMO
    // AMO famille
    internal class BsServiceAmoFamille : PropertyNotification
    {
        /// <summary>
        /// Builds an empty instance, with the code at 0 and both dates at default(DateTime).
        /// </summary>
        public BsServiceAmoFamille()
        {
        }

        public BsServiceAmoFamille(VitaleServiceAMOFamille amoFamille)
        {
            CodeServiceAmoFamille = amoFamille.CodeServiceAMO;
            // Only a date that converts is assigned; otherwise it keeps default(DateTime).
            if (amoFamille.DateDebutAmo.ToDateTime(out var dateDebut)) DateDebutAmoFamille = dateDebut;
            if (amoFamille.DateFinAmo.ToDateTime(out var dateFin)) DateFinAmoFamille = dateFin;
        }
        
        public BsServiceAmoFamille(ServiceAMOFamille_SE_INFO_ADR amoFamille)
        {
            // If the code string does not parse, the property stays at 0, which is not one of the
            // listed values 23 to 26.
            if (int.TryParse(amoFamille.CodeServiceAMOfamille, out var  code)) CodeServiceAmoFamille = code;
            DateDebutAmoFamille = amoFamille.DatedeDebutdeServiceAMOfamille;
            DateFinAmoFamille = amoFamille.DatedefindeServiceAMOfamille;
        }
        
        // code service AMO famille : valeurs possibles
        // 23 : spécifique DOM
        // 24 : dispositif de liberté d’accès aux soins (DLAS)
        // 25 : personne admise au niveau 2 des soins urgents (NSU)
        // 26 : personne admise au niveau 3 des soins urgents
        private int _codeServiceAmoFamille;
        
        [JsonProperty(PropertyName = "a")]
        public int CodeServiceAmoFamille
        {
            get => _codeServiceAmoFamille;
            set
            {
                // Returns early when the code is unchanged, so setting the same value again raises
                // no notification.
                if (CodeServiceAmoFamille == value) return;
                _codeServiceAmoFamille = value;
                RaisePropertyChanged(nameof(CodeServiceAmoFamille));
            }
        }

        // date début de droits marqués AMO famille
        private DateTime _dateDebutAmoFamille;
        
        [JsonProperty(PropertyName = "b")]
        public DateTime DateDebutAmoFamille
        {
            get => _dateDebutAmoFamille;
            set
            {
                // Compares the two DateTime values, so only a different instant raises a
                // notification.
                if (Equals(DateDebutAmoFamille, value)) return;
                _dateDebutAmoFamille = value;
                RaisePropertyChanged(nameof(DateDebutAmoFamille));
            }
        }
        
        // date fin de droits marqués AMO famille
        private DateTime _dateFinAmoFamille;
        
        [JsonProperty(PropertyName = "c")]
        public DateTime DateFinAmoFamille
        {
            get => _dateFinAmoFamille;
            set
            {
                if (Equals(DateFinAmoFamille, value)) return;
                _dateFinAmoFamille = value;
                RaisePropertyChanged(nameof(DateFinAmoFamille));
            }
        }
    }
}
