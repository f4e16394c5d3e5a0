using System;

namespace Mobile.Core.Extensions
{
    public static class DateExtensions
    {
        /// <summary>
        /// Même date et heure, sans fuseau (Kind = Unspecified), pour l'API.
        /// </summary>
        public static DateTime ToUnspecified(this DateTime d)
        {
            return DateTime.SpecifyKind(d, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Premier jour de la semaine de la date (le jour même s'il tombe ce jour-là), à minuit.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime d, DayOfWeek startOfWeek)
        {
            var diff = (7 + (d.DayOfWeek - startOfWeek)) % 7;
            return d.Date.AddDays(-diff);
        }

        /// <summary>
        /// Même semaine du lundi au dimanche.
        /// </summary>
        public static bool IsSameWeek(this DateTime d, DateTime other)
        {
            return d.StartOfWeek(DayOfWeek.Monday) == other.StartOfWeek(DayOfWeek.Monday);
        }

        /// <summary>
        /// Âge à la date now : "34 ans", "1 an", "5 mois" avant un an, "12 jours" avant un mois.
        /// </summary>
        public static string GetAgeString(this DateTime birthDate, DateTime now)
        {
            var months = (now.Year - birthDate.Year) * 12 + now.Month - birthDate.Month;
            if (now.Day < birthDate.Day)
                months--;

            if (months >= 12)
            {
                var years = months / 12;
                return years > 1 ? $"{years} ans" : "1 an";
            }

            if (months >= 1)
                return $"{months} mois";

            var days = (now.Date - birthDate.Date).Days;
            return days > 1 ? $"{days} jours" : $"{Math.Max(days, 0)} jour";
        }
    }
}
