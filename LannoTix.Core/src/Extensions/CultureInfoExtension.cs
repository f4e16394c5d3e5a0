/*
 * Builds, once and on first use of the class, a read-only French culture whose full, abbreviated
 * and genitive day and month names all begin with a capital letter. The names are taken from fr-FR
 * and each array is passed through Capitalize.
 */
using System.Globalization;
using System.Linq;

namespace LannoTix.Core.Extensions
{
    public static class CultureInfoExtension
    {
        /// <summary>
        /// French culture whose day and month names start with a capital ("Lundi 3 Mars").
        /// </summary>
        public static CultureInfo DateTimeUpperCase { get; } = CreateDateTimeUpperCase();

        private static CultureInfo CreateDateTimeUpperCase()
        {
            var culture = (CultureInfo)new CultureInfo("fr-FR").Clone();
            var format = culture.DateTimeFormat;
            format.DayNames = Capitalize(format.DayNames);
            format.AbbreviatedDayNames = Capitalize(format.AbbreviatedDayNames);
            format.MonthNames = Capitalize(format.MonthNames);
            format.AbbreviatedMonthNames = Capitalize(format.AbbreviatedMonthNames);
            format.MonthGenitiveNames = Capitalize(format.MonthGenitiveNames);
            format.AbbreviatedMonthGenitiveNames = Capitalize(format.AbbreviatedMonthGenitiveNames);
            // ReadOnly keeps callers from changing the shared instance that the static property
            // hands out.
            return CultureInfo.ReadOnly(culture);
        }

        /// <summary>
        /// Only the first character is raised, using the current culture's rules, so "mars" gives
        /// "Mars". Empty entries, such as the empty thirteenth month name, are left as they are.
        /// </summary>
        private static string[] Capitalize(string[] names)
            => names.Select(x => string.IsNullOrEmpty(x) ? x : char.ToUpper(x[0]) + x.Substring(1)).ToArray();
    }
}
