/*
 * Builds the public holidays of a given year for several regions, each as a Holiday carrying a
 * date, a name and a region mask. Fixed holidays are built directly from the year. Movable feasts
 * are offsets from the Easter Sunday computed by Paque. JoursFeries gathers every builder into one
 * date-sorted array and keeps it in a static per-year cache, so a year is computed once per
 * process and later calls return that same array.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using LannoTix.Core.Models;

namespace LannoTix.Core.Helpers
{
    public static class BankHoliday
    {
        // On mémorise les jours fériés déjà calculés pour l'année, afin de ne pas refaire
        // le calcul à chaque fois que ça sera nécessaire.
        static readonly Dictionary<int, IEnumerable<Holiday>> Cache = new Dictionary<int, IEnumerable<Holiday>>();

        /// <summary>
        /// Computes Easter Sunday of the year with integer arithmetic only, and the formula relies
        /// on every division truncating. The day e is first counted from March, so a value above 31
        /// rolls over into April. For 2025 the steps give a=11, b=20, c=23, d=23 and e=23-0+28=51,
        /// which becomes April 20. For 2024 they give e=31, which stays as March 31.
        /// </summary>
        static DateTime Paque(int year)
        {
            var a = year % 19;
            var b = year / 100;
            var c = (b - (b / 4) - ((8 * b + 13) / 25) + 19 * a + 15) % 30;
            // d differs from c only when c is 28 or 29, because c/28 is zero for any smaller
            // value.
            var d = c - (c / 28) * (1 - (c / 28) * (29 / (c + 1)) * ((21 - a) / 11));
            var e = d - (year + (year / 4) + d + 2 - b + (b / 4)) % 7 + 28;
            int i = 3;
            if (e > 31) { i++; e = e - 31; }
            return new DateTime(year, i, e);
        }

        /// <summary>
        /// Region values are combined with bitwise OR so that one entry covers several regions. A
        /// year outside the range DateTime accepts makes the constructor throw.
        /// </summary>
        public static Holiday JourDeLAn(int year) =>
            new Holiday
            {
                Date = new(year, 1, 1),
                Name = "Jour de l'an",
                Region = HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss | HolidayRegion.Belgium
            };

        // En Alsace-Moselle le Vendredi Saint est férié.
        public static Holiday VendrediSaint(int year) =>
            new Holiday
            {
                Date = Paque(year).AddDays(-2),
                Name = "Vendredi Saint",
                Region = HolidayRegion.AlsaceMoselle | HolidayRegion.Swiss
            };

        /// <summary>
        /// Easter-based holidays use fixed offsets from Sunday: -2 gives the Friday, +1 the Monday,
        /// +39 Ascension Thursday and +50 the Monday after the seventh Sunday. For 2025 these give
        /// April 18, April 21, May 29 and June 9.
        /// </summary>
        public static Holiday LundiDePaque(int year) =>
            new Holiday
            {
                Date = Paque(year).AddDays(1),
                Name = "Lundi de Pâques",
                Region = HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss | HolidayRegion.Belgium
            };

        // Jours fériés spécifiques aux régions ultra-marines.
        public static IList<Holiday> AbolitionEsclavage(int year) =>
            new List<Holiday>
            {
                new Holiday { Date = new(year, 4, 27), Name = "Abolition de l'esclavage", Region = HolidayRegion.Mayotte },
                new Holiday { Date = new(year, 5, 22), Name = "Abolition de l'esclavage", Region = HolidayRegion.Martinique },
                new Holiday { Date = new(year, 5, 27), Name = "Abolition de l'esclavage", Region = HolidayRegion.Guadeloupe },
                new Holiday { Date = new(year, 6, 10), Name = "Abolition de l'esclavage", Region = HolidayRegion.Guyane },
                new Holiday { Date = new(year, 12, 20), Name = "Abolition de l'esclavage", Region = HolidayRegion.Reunion }
            };

        public static Holiday FeteDuTravail(int year) =>
            new Holiday
            {
                Date = new(year, 5, 1),
                Name = "Fête du travail",
                Region = HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss | HolidayRegion.Belgium
            };

        public static Holiday HuitMai1945(int year) =>
            new Holiday
            {
                Date = new(year, 5, 8),
                Name = "Victoire 1945",
                Region = HolidayRegion.France
            };

        /// <summary>
        /// Ascension can fall on the same day as a fixed holiday. In 2008 Easter is March 23, so
        /// Ascension lands on May 1 and the yearly list then holds two entries for that date.
        /// </summary>
        public static Holiday JeudiAscension(int year) =>
            new Holiday
            {
                Date = Paque(year).AddDays(39),
                Name = "Jeudi de l'Ascension",
                Region = HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss | HolidayRegion.Belgium
            };

        public static Holiday LundiPentecote(int year) =>
            new Holiday
            {
                Date = Paque(year).AddDays(50),
                Name = "Lundi de Pentecôte",
                Region = HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss | HolidayRegion.Belgium
            };

        // Jours fériés spécifiques à certains pays européens.
        public static IList<Holiday> FetesNationales(int year) =>
            new List<Holiday>
            {
                new Holiday { Date = new(year, 6, 23), Name = "Fête nationale", Region = HolidayRegion.Luxembourg },
                new Holiday { Date = new(year, 7, 14), Name = "Fête nationale", Region = HolidayRegion.France },
                new Holiday { Date = new(year, 7, 21), Name = "Fête nationale", Region = HolidayRegion.Belgium },
                new Holiday { Date = new(year, 8, 1), Name = "Fête nationale", Region = HolidayRegion.Swiss }
            };

        public static Holiday Assomption(int year) =>
            new Holiday
            {
                Date = new(year, 8, 15),
                Name = "Assomption",
                Region = HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Belgium
            };

        public static Holiday Toussaint(int year) =>
            new Holiday
            {
                Date = new(year, 11, 1),
                Name = "La Toussaint",
                Region = HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Belgium
            };

        public static Holiday Armistice(int year) =>
            new Holiday
            {
                Date = new(year, 11, 11),
                Name = "Armistice",
                Region = HolidayRegion.France | HolidayRegion.Belgium
            };

        public static Holiday Noel(int year) =>
            new Holiday
            {
                Date = new(year, 12, 25),
                Name = "Noël",
                Region = HolidayRegion.France | HolidayRegion.Luxembourg | HolidayRegion.Swiss | HolidayRegion.Belgium
            };

        public static Holiday SaintEtienne(int year) =>
            new Holiday
            {
                Date = new(year, 12, 26),
                Name = "Saint Etienne",
                Region = HolidayRegion.AlsaceMoselle
            };

        /// <summary>
        /// Retourne la liste de tous les jours fériés pour une année donnée.
        /// </summary>
        /// <param name="year">L'année souhaitée.</param>
        /// <returns>Liste triée des jours fériés de l'année.</returns>
        public static IEnumerable<Holiday> JoursFeries(int year)
        {
            // A hit returns the very array stored earlier, not a copy, so every caller asking for
            // that year shares one instance.
            if (Cache.TryGetValue(year, out var cache))
            {
                return cache;
            }

            // The list starts with the five overseas entries and the four national-day entries,
            // then the collection initializer appends the twelve single holidays, for 21 entries
            // in all. OrderBy is stable, so entries on the same date keep this insertion order.
            cache = new List<Holiday>(AbolitionEsclavage(year).Concat(FetesNationales(year)))
            {
                JourDeLAn(year),
                VendrediSaint(year),
                LundiDePaque(year),
                FeteDuTravail(year),
                HuitMai1945(year),
                JeudiAscension(year),
                LundiPentecote(year),
                Assomption(year),
                Toussaint(year),      
                Armistice(year),
                Noel(year),
                SaintEtienne(year)
            }.OrderBy(x => x.Date).ToArray();

            // On l'ajoute aux jours fériés mémorisés
            Cache.Add(year, cache);
            // The returned array is the object just stored in Cache, so later calls for this year
            // get it back without recomputing any date.
            return cache;
        }
    }
}
