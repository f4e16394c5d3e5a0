/*
 * Stores a weekday and time-of-day filter for a physician as SQLite rows and short-key JSON,
 * optionally tied to a patient or motive and a date range. WeekDayFlags is a bit set of days:
 * IsDayFlagsSelected tests it, and DayFlagsToString and ToString render it as French text.
 * ComputeInterval turns Start and End into comparable HHMM integers. Equality and hashing use only
 * the day and date-time fields, not Id or the owners.
 */
using System;
using System.Collections.Generic;
using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Core.Models.Db
{
    public class WeekDayFilter
    {
        private const int AllWeek = 127;
        private const int AllWeek6Days = 126;
        private const int AllOpenWeek = 62;

        [JsonProperty("i")]
        [PrimaryKey]
        public int Id { get; set; }

        [JsonProperty("c")]
        public DateTime CreationDate { get; set; }

        [JsonProperty("phid")]
        public string PhysicianId { get; set; }

        [JsonProperty("pid")]
        public int? PatientId { get; set; }

        [JsonProperty("mid")]
        public int? MotiveId { get; set; }

        [JsonProperty("f")]
        public FilterType FilterType { get; set; }

        [JsonProperty("wd")]
        public DayFilter WeekDay { get; set; }

        [JsonProperty("wdf")]
        public DayFilterFlag WeekDayFlags { get; set; }

        [JsonProperty("s")]
        public DateTime Start { get; set; }

        [JsonProperty("e")]
        public DateTime End { get; set; }

        [JsonProperty("id")]
        public bool IsDeleted { get; set; }

        [JsonProperty("lmd")]
        public DateTime LastModificationDate { get; set; }

        [JsonProperty("mb")]
        public string ModifiedBy { get; set; }

        [JsonProperty("fd")]
        public DateTime? FromDate { get; set; }

        [JsonProperty("td")]
        public DateTime? ToDate { get; set; }

        [JsonProperty("si")]
        public int StartInt { get; private set; }

        [JsonProperty("ei")]
        public int EndInt { get; private set; }

        /// <summary>
        /// Encodes times as hour*100+minute, so 08:30 gives 830 and 17:45 gives 1745, and plain
        /// integer comparison orders times within a day. The class sets StartInt and EndInt only
        /// here, so call it again after changing Start or End.
        /// </summary>
        public void ComputeInterval()
        {
            StartInt = Start.Hour * 100 + Start.Minute;
            EndInt = End.Hour * 100 + End.Minute;
        }

   

        /// <summary>
        /// Tests the flag bit for the given day. A DayOfWeek value outside the seven named days
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public bool IsDayFlagsSelected(DayOfWeek dayOfWeek)
        {
            return dayOfWeek switch
            {
                DayOfWeek.Sunday => (WeekDayFlags & DayFilterFlag.Sunday) != 0,
                DayOfWeek.Monday => (WeekDayFlags & DayFilterFlag.Monday) != 0,
                DayOfWeek.Tuesday => (WeekDayFlags & DayFilterFlag.Tuesday) != 0,
                DayOfWeek.Wednesday => (WeekDayFlags & DayFilterFlag.Wednesday) != 0,
                DayOfWeek.Thursday => (WeekDayFlags & DayFilterFlag.Thursday) != 0,
                DayOfWeek.Friday => (WeekDayFlags & DayFilterFlag.Friday) != 0,
                DayOfWeek.Saturday => (WeekDayFlags & DayFilterFlag.Saturday) != 0,
                _ => throw new ArgumentOutOfRangeException(nameof(dayOfWeek), dayOfWeek, null)
            };
        }

        /// <summary>
        /// No flags give null. The three exact sets (all days, Monday to Saturday, Monday to
        /// Friday) each get a range phrase. Any other set lists its days Monday first and Sunday
        /// last, so Monday, Wednesday and Sunday give "lundi, mercredi, dimanche". Monday to Friday
        /// plus Sunday matches no phrase and is listed day by day.
        /// </summary>
        public string DayFlagsToString()
        {
            if (WeekDayFlags == 0)
                return null;

            if (WeekDayFlags == (DayFilterFlag.Sunday | DayFilterFlag.Monday | DayFilterFlag.Tuesday | DayFilterFlag.Wednesday | DayFilterFlag.Thursday | DayFilterFlag.Friday | DayFilterFlag.Saturday))
                return "du lundi au dimanche";

            if (WeekDayFlags == (DayFilterFlag.Monday | DayFilterFlag.Tuesday | DayFilterFlag.Wednesday | DayFilterFlag.Thursday | DayFilterFlag.Friday | DayFilterFlag.Saturday))
                return "du lundi au samedi";

            if (WeekDayFlags == (DayFilterFlag.Monday | DayFilterFlag.Tuesday | DayFilterFlag.Wednesday | DayFilterFlag.Thursday | DayFilterFlag.Friday))
                return "du lundi au vendredi";

            var list = new List<string>();

            if ((WeekDayFlags & DayFilterFlag.Monday) != 0)
                list.Add("lundi");
            if ((WeekDayFlags & DayFilterFlag.Tuesday) != 0)
                list.Add("mardi");
            if ((WeekDayFlags & DayFilterFlag.Wednesday) != 0)
                list.Add("mercredi");
            if ((WeekDayFlags & DayFilterFlag.Thursday) != 0)
                list.Add("jeudi");
            if ((WeekDayFlags & DayFilterFlag.Friday) != 0)
                list.Add("vendredi");
            if ((WeekDayFlags & DayFilterFlag.Saturday) != 0)
                list.Add("samedi");
            if ((WeekDayFlags & DayFilterFlag.Sunday) != 0)
                list.Add("dimanche");

            return String.Join(", ", list);
        }

        /// <summary>
        /// A null day text prints as empty, and H:mm drops the leading zero of the hour. A filter
        /// with no flags from 08:30 to 17:45 therefore gives " de 8:30 à 17:45".
        /// </summary>
        public override string ToString()
        {
            return $"{DayFlagsToString() } de {Start:H:mm} à {End:H:mm}";
        }

        /// <summary>
        /// Two filters are equal when the day, the flags, the full Start and End date-times and the
        /// optional date range all match. Id, owners and deletion state are ignored.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var other = obj as WeekDayFilter;

            if (other == null)
                return false;


            return WeekDay == other.WeekDay && WeekDayFlags == other.WeekDayFlags && Start == other.Start && End == other.End && FromDate == other.FromDate && ToDate == other.ToDate;

        }

        protected bool Equals(WeekDayFilter other)
        {
            return WeekDay == other.WeekDay && WeekDayFlags == other.WeekDayFlags && Start.Equals(other.Start) && End.Equals(other.End) && Nullable.Equals(FromDate, other.FromDate) && Nullable.Equals(ToDate, other.ToDate);
        }

        /// <summary>
        /// Mixes the same six fields that Equals compares, so equal filters hash alike. unchecked
        /// lets the multiply by 397 wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (int)WeekDay;
                hashCode = (hashCode * 397) ^ (int)WeekDayFlags;
                hashCode = (hashCode * 397) ^ Start.GetHashCode();
                hashCode = (hashCode * 397) ^ End.GetHashCode();
                hashCode = (hashCode * 397) ^ FromDate.GetHashCode();
                hashCode = (hashCode * 397) ^ ToDate.GetHashCode();
                return hashCode;
            }
        }
    }
}
