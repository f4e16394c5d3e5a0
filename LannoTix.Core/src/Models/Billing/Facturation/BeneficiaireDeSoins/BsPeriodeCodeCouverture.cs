/*
 * Holds one coverage-code period of a beneficiary's AMO rights: the ALD code, the situation code,
 * and start and end dates. Each property raises a change notification when its value actually
 * changes. An instance can be built from a Vitale record, whose date strings are kept only when
 * ToDateTime succeeds, or from an AdriServiceReference record, whose codes arrive as strings and
 * are parsed as integers. The static ToBsPeriodeDroitAmo overloads convert whole collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdriServiceReference;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Mobile.Core.Views;
using Newtonsoft.Json;
using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Models.Billing.Facturation.BeneficiaireDeSoins
{
    internal class BsPeriodeCodeCouverture : PropertyNotification
    {
        public BsPeriodeCodeCouverture()
        {
        }

        /// <summary>
        /// A date that fails to convert leaves its property at default(DateTime), and no
        /// notification is raised because the value did not change.
        /// </summary>
        public BsPeriodeCodeCouverture(VitalePeriodeCodeCouverture couverture)
        {
            CodeAld = couverture.CodeAld;
            CodeSituation = couverture.CodeSituation;
            if (couverture.DateDebutCouverture.ToDateTime(out var dateDebut)) DateDebut = dateDebut;
            if (couverture.DateFinCouverture.ToDateTime(out var dateFin)) DateFin = dateFin;
        }

        /// <summary>
        /// Because this constructor is private, AdriServiceReference records are converted only
        /// through the array overload of ToBsPeriodeDroitAmo.
        /// </summary>
        private BsPeriodeCodeCouverture(PeriodesDeDroitsCouverture_SE_INFO_ADR couverture)
        {
            // A code that does not parse, for example a blank one, leaves the property null. "05"
            // parses to 5, so leading zeros are not kept.
            if (int.TryParse(couverture.CodeALD, out var codeAld)) CodeAld = codeAld;
            if (int.TryParse(couverture.CodeSituation, out var codeSituation)) CodeSituation = codeSituation;
            DateDebut = couverture.DatedeDebutdeCouverture;
            DateFin = couverture.DatedeFindeCouverture;
        }

        // Code ALD mentionné dans l’attestation de droits AMO ou blank
        private int? _codeAld;
        
        [JsonProperty(PropertyName = "a")]
        public int? CodeAld
        {
            get => _codeAld;
            set
            {
                // Returns before assigning when the value is unchanged, with null equal to null,
                // so listeners are notified only of real changes.
                if (CodeAld == value) return;
                _codeAld = value;
                RaisePropertyChanged(nameof(CodeAld));
            }
        }

        // Code situation mentionné dans l’attestation de droits AMO ou blank
        private int? _codeSituation;
        
        [JsonProperty(PropertyName = "b")]
        public int? CodeSituation
        {
            get => _codeSituation;
            set
            {
                if (CodeSituation == value) return;
                _codeSituation = value;
                RaisePropertyChanged(nameof(CodeSituation));
            }
        }

        // Date début de 1ère période du couple (code ald + code situation)   
        private DateTime _dateDebut;
        
        [JsonProperty(PropertyName = "c")]
        public DateTime DateDebut
        {
            get => _dateDebut;
            set
            {
                if (Equals(DateDebut, value)) return;
                _dateDebut = value;
                RaisePropertyChanged(nameof(DateDebut));
            }
        }

        // Date fin de dernière période du couple (code ald + code situation)
        private DateTime _dateFin;
        
        [JsonProperty(PropertyName = "d")]
        public DateTime DateFin
        {
            get => _dateFin;
            set
            {
                if (Equals(DateFin, value)) return;
                _dateFin = value;
                RaisePropertyChanged(nameof(DateFin));
            }
        }

        public static List<BsPeriodeCodeCouverture> ToBsPeriodeDroitAmo(List<VitalePeriodeCodeCouverture> periodes)
        {
            // The condition is true for both a null and an empty list, so both return null rather
            // than an empty list; callers must check for null.
            return periodes?.Any() != true 
                ? null 
                : periodes.Select(x => new BsPeriodeCodeCouverture(x)).ToList();
        }
        
        public static List<BsPeriodeCodeCouverture> ToBsPeriodeDroitAmo(PeriodesDeDroitsCouverture_SE_INFO_ADR[] periodes)
        {
            return periodes?.Any() != true 
                ? null 
                : periodes.Select(x => new BsPeriodeCodeCouverture(x)).ToList();
        }
    }
}
