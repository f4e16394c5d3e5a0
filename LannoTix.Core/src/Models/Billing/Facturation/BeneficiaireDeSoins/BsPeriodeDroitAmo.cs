/*
 * Holds one AMO rights period as a start date and an end date, raising a change notification when
 * either one changes. A Vitale record's date strings go through ToDateTime and are kept only when
 * it succeeds. An AdriServiceReference record supplies DateTime values directly. The static
 * ToBsPeriodeDroitAmo overloads convert whole collections and return null, not an empty list, for
 * null or empty input.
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
    // Date de début date de début de droits ouverts à la date de passage
    internal class BsPeriodeDroitAmo : PropertyNotification
    {
        public BsPeriodeDroitAmo()
        {
        }

        public BsPeriodeDroitAmo(VitalePeriodeDroitAmo periodeDroitAmo)
        {
            // If a conversion fails, the property stays at default(DateTime) and no notification
            // is raised for it.
            if (periodeDroitAmo.DateDebutAmo.ToDateTime(out var dateDebut)) DateDebut = dateDebut;
            if (periodeDroitAmo.DateFinAmo.ToDateTime(out var dateFin)) DateFin = dateFin;
        }
        
        /// <summary>
        /// This constructor is private, so AdriServiceReference records are converted only through
        /// the array overload of ToBsPeriodeDroitAmo.
        /// </summary>
        private BsPeriodeDroitAmo(PeriodesDroitsAMO_SE_INFO_ADR periodeDroitAmo)
        {
            DateDebut = periodeDroitAmo.DatedeDebutdeDroitsAMO;
            DateFin = periodeDroitAmo.DatedeFindeDroitsAMO;
        }

        private DateTime _dateDebut;
        
        [JsonProperty(PropertyName = "a")]
        public DateTime DateDebut
        {
            get => _dateDebut;
            set
            {
                // Equals compares the two DateTime values, so assigning the same instant again
                // returns early without notifying.
                if (Equals(DateDebut, value)) return;
                _dateDebut = value;
                RaisePropertyChanged(nameof(DateDebut));
            }
        }

        private DateTime _dateFin;
        
        [JsonProperty(PropertyName = "b")]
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
        
        public static List<BsPeriodeDroitAmo> ToBsPeriodeDroitAmo(List<VitalePeriodeDroitAmo> periodes)
        {
            return periodes?.Any() != true 
                ? null 
                : periodes.Select(x => new BsPeriodeDroitAmo(x)).ToList();
        }
        
        public static List<BsPeriodeDroitAmo> ToBsPeriodeDroitAmo(PeriodesDroitsAMO_SE_INFO_ADR[] periodes)
        {
            // A null array and an empty array both give null, matching the list overload.
            return periodes?.Any() != true 
                ? null 
                : periodes.Select(x => new BsPeriodeDroitAmo(x)).ToList();
        }
    }
}
