/*
 * Holds a holiday's name, region and date. A new instance's date defaults to today from the
 * resolved IDateTimeService, with the time of day cut to midnight.
 */
using System;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

namespace LannoTix.Core.Models
{
    public class Holiday
    {
        public Holiday()
        {
            Date = MobileUnity.Resolve<IDateTimeService>().Now.Date;
        }

        public DateTime Date { get; set; }

        public string Name { get; set; }

        public HolidayRegion Region { get; set; }
    }
}
