/*
 * Parses and formats compact Vitale-style date strings and computes ages in whole years.
 */
using System;
using System.Globalization;

namespace Calnotia.Billing.Helpers;

internal static class DateTimeExtensions
{
    public static bool ToDateTime(this string d, out DateTime date)
    {
        var success = DateTime.TryParseExact(d, "yyyyMMdd0000", null, DateTimeStyles.None, out date);
        if (!success)
        {
            success = DateTime.TryParseExact(d, "yyyy-MM-dd", null, DateTimeStyles.None, out date);
        }

        // A parse that yields DateTime's default value also counts as a failure.
        return success && date != default;
    }

    public static string ToVitaleString(this DateTime d) => d.ToString("yyyyMMdd0000");

    public static int GetAge(this DateTime birthdate, DateTime now)
    {
        var age = now.Year - birthdate.Year;
        // Drops a year if the birthday has not come yet: someone born 2010-06-15 is first counted
        // as 14 on 2024-06-14, then reduced to 13.
        if (birthdate.Date > now.AddYears(-age))
        {
            age--;
        }

        return age;
    }
}
