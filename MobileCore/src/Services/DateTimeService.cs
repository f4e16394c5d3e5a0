/*
 * Reads the local clock on each access; NowUnspecified only relabels its Kind.
 */
using System;
using Mobile.Core.Interfaces;

namespace Mobile.Core.Services
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime Now => DateTime.Now;

        public DateTime NowUnspecified => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
    }
}
