/*
 * Works out which holiday regions apply to a country and a French postcode, then filters the bank
 * holidays of each year in a date span down to those regions. Regions are flag values combined
 * with bitwise OR, and a holiday matches when its own region flags overlap the requested set.
 * ToString and FromString turn a flag set into space-separated names and back.
 */
using LannoTix.Core.Models;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Helpers
{
    public class HolidaysHelper(string physicianId)
    {
        private readonly string _physicianId = physicianId;

        /// <summary>
        /// France gets the France flag plus at most one extra flag from the postcode ranges,
        /// checked in order: 97411 gives France plus Reunion, and 67000 gives France plus
        /// AlsaceMoselle. A null postcode makes every comparison false, which leaves France alone.
        /// The other listed countries ignore the postcode, and an unlisted country returns None.
        /// </summary>
        public static HolidayRegion GetRegions(CountryEnum country, int? zipcode)
        {
            HolidayRegion regions = HolidayRegion.None;
            switch (country)
            {
                case CountryEnum.France:
                    regions |= HolidayRegion.France;
                    if (zipcode >= 97100 && zipcode < 97200)
                        regions |= HolidayRegion.Guadeloupe;
                    else if (zipcode >= 97200 && zipcode < 97300)
                        regions |= HolidayRegion.Martinique;
                    else if (zipcode >= 97300 && zipcode < 97400)
                        regions |= HolidayRegion.Guyane;
                    else if (zipcode >= 97400 && zipcode < 97500)
                        regions |= HolidayRegion.Reunion;
                    else if (zipcode >= 97600 && zipcode < 97700)
                        regions |= HolidayRegion.Mayotte;
                    else if ((zipcode >= 57000 && zipcode < 58000) || (zipcode >= 67000 && zipcode < 69000))
                        regions |= HolidayRegion.AlsaceMoselle;
                    break;
                case CountryEnum.Swiss:
                    regions |= HolidayRegion.Swiss;
                    break;
                case CountryEnum.Belgium:
                    regions |= HolidayRegion.Belgium;
                    break;
                case CountryEnum.Luxembourg:
                    regions |= HolidayRegion.Luxembourg;
                    break;
            }
            return regions;
        }

        public static IEnumerable<Holiday> NextHolidays(CountryEnum country, int? zipcode, DateTime from, DateTime to)
            => NextHolidays(GetRegions(country, zipcode), from, to);

        public static IEnumerable<Holiday> NextHolidays(HolidayRegion regions, DateTime from, DateTime to)
        {
            // The first year is always loaded; later years are appended only when the span crosses
            // a year boundary.
            IEnumerable<Holiday> holidays = BankHoliday.JoursFeries(from.Year);

            if (from.Year == to.Year)
                return [.. holidays.Where(x => (regions & x.Region) != 0 && x.Date >= from && x.Date <= to)];

            // For 2024-12-01 to 2026-01-31 this adds 2025 and 2026; if to falls in an earlier year
            // than from, nothing is added and the date filter returns an empty result.
            for (int i = from.Year + 1; i <= to.Year; i++)
            {
                holidays = holidays.Concat(BankHoliday.JoursFeries(i));
            }

            return [.. holidays.Where(x => (regions & x.Region) != 0 && x.Date >= from && x.Date <= to)];
        }

        /// <summary>
        /// Appends each set flag's name plus a space in a fixed order, so France|Reunion gives
        /// "France Reunion " with a trailing space, and None gives an empty string.
        /// </summary>
        public static string ToString(HolidayRegion region)
        {
            string res = string.Empty;

            if ((region & HolidayRegion.France) != 0)
                res += "France ";

            if ((region & HolidayRegion.AlsaceMoselle) != 0)
                res += "AlsaceMoselle ";

            if ((region & HolidayRegion.Reunion) != 0)
                res += "Reunion ";

            if ((region & HolidayRegion.Mayotte) != 0)
                res += "Mayotte ";

            if ((region & HolidayRegion.Martinique) != 0)
                res += "Martinique ";

            if ((region & HolidayRegion.Guadeloupe) != 0)
                res += "Guadeloupe ";

            if ((region & HolidayRegion.Guyane) != 0)
                res += "Guyane ";

            if ((region & HolidayRegion.Luxembourg) != 0)
                res += "Luxembourg ";

            if ((region & HolidayRegion.Swiss) != 0)
                res += "Swiss ";

            if ((region & HolidayRegion.Belgium) != 0)
                res += "Belgium ";

            return res;
        }

        /// <summary>
        /// Matches names by substring, so order, spacing and the trailing space from ToString don't
        /// matter; unknown text yields None, and a null argument throws NullReferenceException at
        /// the first Contains.
        /// </summary>
        public static HolidayRegion FromString(string res)
        {
            HolidayRegion region = HolidayRegion.None;

            if (res.Contains("France"))
                region |= HolidayRegion.France;

            if (res.Contains("AlsaceMoselle"))
                region |= HolidayRegion.AlsaceMoselle;

            if (res.Contains("Reunion"))
                region |= HolidayRegion.Reunion;

            if (res.Contains("Mayotte"))
                region |= HolidayRegion.Mayotte;

            if (res.Contains("Martinique"))
                region |= HolidayRegion.Martinique;

            if (res.Contains("Guadeloupe"))
                region |= HolidayRegion.Guadeloupe;

            if (res.Contains("Guyane"))
                region |= HolidayRegion.Guyane;

            if (res.Contains("Luxembourg"))
                region |= HolidayRegion.Luxembourg;

            if (res.Contains("Swiss"))
                region |= HolidayRegion.Swiss;

            if (res.Contains("Belgium"))
                region |= HolidayRegion.Belgium;

            return region;
        }
    }
}
