using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Enums;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using Xunit;

namespace LannoTix.Core.Tests
{
    /// <summary>Bank holidays the agenda shows, from the office's country and postcode.</summary>
    public class HolidaysTests
    {
        public HolidaysTests()
        {
            // As App registers it: a holiday reads today's date through the clock service.
            MobileUnity.RegisterType<IDateTimeService, DateTimeService>();
        }

        [Fact]
        public void An_Alsace_Moselle_office_also_gets_Good_Friday_and_St_Stephens_day()
        {
            var year = (from: new DateTime(2025, 1, 1), to: new DateTime(2025, 12, 31));

            var paris = HolidaysHelper.NextHolidays(CountryEnum.France, 75001, year.from, year.to).Select(x => x.Date).ToList();
            var strasbourg = HolidaysHelper.NextHolidays(CountryEnum.France, 67000, year.from, year.to).Select(x => x.Date).ToList();

            // Easter 2025 is on 20 April: Easter Monday, Ascension and Whit Monday follow from it.
            var national = new[] { "01-01", "04-21", "05-01", "05-08", "05-29", "06-09", "07-14", "08-15", "11-01", "11-11", "12-25" }
                .Select(x => DateTime.Parse("2025-" + x)).ToList();
            Assert.Equal(national, paris.OrderBy(x => x));
            Assert.Equal(national.Append(new DateTime(2025, 4, 18)).Append(new DateTime(2025, 12, 26)).OrderBy(x => x), strasbourg.OrderBy(x => x));
        }

        [Fact]
        public void A_range_over_new_year_takes_the_holidays_of_both_years()
        {
            var holidays = HolidaysHelper.NextHolidays(CountryEnum.France, 75001, new DateTime(2024, 12, 20), new DateTime(2025, 1, 10));

            Assert.Equal(new[] { new DateTime(2024, 12, 25), new DateTime(2025, 1, 1) }, holidays.Select(x => x.Date).OrderBy(x => x));
        }
    }
}
