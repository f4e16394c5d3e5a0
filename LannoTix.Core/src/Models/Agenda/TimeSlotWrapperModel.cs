/*
 * Groups the timed slots of one date and describes where each slot sits in the agenda grid.
 * TimeSlotModel wraps its appointment in a TimeAppointment and carries the duration, start offset
 * and column. TryInsertIntoColumns puts a slot in the first column where it overlaps nothing, and
 * ToArray gives a positional form for output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Agenda
{
    public class TimeSlotWrapperModel
    {
        public TimeSlotWrapperModel(DateTime date)
        {
            Date = date;
            TimeSlotModels = new List<TimeSlotModel>();
        }

        public DateTime Date { get; private set; }
        public List<TimeSlotModel> TimeSlotModels { get; private set; }
    }

    public class TimeSlotModel
    {

        public TimeSlotModel(Appointment appointment, int duration, double durationInSlot)
        {
            Appointment = new TimeAppointment(appointment);
            Duration = duration;
            DurationInSlot = durationInSlot;
        }

        [JsonProperty(PropertyName = "i")]
        public int Index { get; set; }

        [JsonProperty(PropertyName = "a")]
        public TimeAppointment Appointment { get; }

        [JsonProperty(PropertyName = "c")]
        public int ColumnPosition { get; set; }

        [JsonProperty(PropertyName = "b")]
        public int? AssetId { get; set; }

        [JsonProperty(PropertyName = "n")]
        public int NbOfSlotInParallel { get; set; }

        [JsonProperty(PropertyName = "d")]
        public int Duration { get; }

        [JsonProperty(PropertyName = "e")]
        public double DurationInSlot { get; }

        [JsonProperty(PropertyName = "s")]
        public double StartInSlot { get; set; }

        internal bool TryInsertIntoColumns(IEnumerable<List<TimeSlotModel>> columns, out int position)
        {
            position = 0;
            foreach (var column in columns)
            {
                // Two intervals overlap when each starts before the other ends; touching edges
                // don't collide, so 9:00-10:00 and 10:00-11:00 can share a column.
                var hasCollision = column.Any(x =>
                    Appointment.StartDateTime < x.Appointment.EndDateTime &&
                    Appointment.EndDateTime > x.Appointment.StartDateTime);

                if (!hasCollision)
                {
                    ColumnPosition = position;
                    // Both fields get the column index, so a slot placed in the third column gets
                    // 2 for each.
                    NbOfSlotInParallel = position;
                    column.Add(this);
                    return true;
                }

                ++position;
            }

            // Reached when every column collides or none were given; nothing is added and position
            // equals the number of columns checked.
            return false;
        }

        /// <summary>
        /// Nests the appointment's own array as the second element, followed by the layout values
        /// in a fixed order.
        /// </summary>
        public Array ToArray()
        {
            return new object[]
            {
                Index,
                Appointment.ToArray(),
                ColumnPosition,
                AssetId,
                NbOfSlotInParallel,
                Duration,
                DurationInSlot,
                StartInSlot
            };
        }
    }
}
