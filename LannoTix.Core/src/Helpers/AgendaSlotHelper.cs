/*
 * Turns one day's appointments into time-slot models measured in fractional slots of an agenda
 * grid, then gives each slot a column and a count of overlapping neighbours so they can be drawn
 * side by side. The grid comes from the start hour, end hour and step read at construction.
 * ComputeTimeSlotsForDay builds the wrapper, and ComputeSlotPosition then changes the
 * TimeSlotModel objects inside it and returns nothing. A null wrapper, which the first method
 * returns when there are no appointments, passes through the second without effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Helpers
{
    internal class AgendaSlotHelper
    {
        private readonly int _startHour;
        private readonly int _endHour;
        /// <summary>
        /// Slots per hour. The slot length is 60 divided by this value in integer math, so a step
        /// of 4 gives 15-minute slots, 7 gives 8, and 0 makes ComputeTimeSlotsForDay throw
        /// DivideByZeroException.
        /// </summary>
        private readonly int _step;

        public AgendaSlotHelper(AgendaInfoModel agendaInfo)
        {
            _startHour = agendaInfo.StartHour;
            _endHour = agendaInfo.EndHour;
            _step = agendaInfo.Step;
        }

        public TimeSlotWrapperModel ComputeTimeSlotsForDay(IEnumerable<Appointment> appointments)
        {
            if (!appointments.Any())
            {
                return null;
            }

            var firstAppointement = appointments.First();

            var slotDuration = 60 / _step;
            var i = 0;
            foreach (var appointment in appointments)
            {
                // Numbers every appointment in enumeration order, including those on other days
                // that the loop below skips, so each slot's Index is its position in the full
                // input.
                appointment.IndexInList = i++;
            }

            var slotsForDay = new TimeSlotWrapperModel(firstAppointement.StartDateTime);

            var currentDayStartHour = new DateTime(firstAppointement.StartDateTime.Year, firstAppointement.StartDateTime.Month, firstAppointement.StartDateTime.Day, _startHour, 0, 0);

            // DateTime cannot hold hour 24, so an end hour of 24 maps to 23:59 on the same day.
            var currentDayEndHour = _endHour == 24
                ? new DateTime(firstAppointement.StartDateTime.Year, firstAppointement.StartDateTime.Month, firstAppointement.StartDateTime.Day, 23, 59, 0)
                : new DateTime(firstAppointement.StartDateTime.Year, firstAppointement.StartDateTime.Month, firstAppointement.StartDateTime.Day, _endHour, 0, 0);

            // Only appointments on the first appointment's calendar date are kept; the first
            // appointment fixes the day.
            foreach (var appointment in appointments.Where(x => x.StartDateTime.Date == firstAppointement.StartDateTime.Date))
            {
                // Clamping compares hours only. With a start hour of 8, a 7:30 start becomes 8:00.
                // With an end hour of 18, an end at 18:30 becomes 18:00. With an end hour of 24,
                // no end is ever clamped.
                var start = appointment.StartDateTime.Hour < _startHour ? currentDayStartHour : appointment.StartDateTime;
                var end = appointment.EndDateTime.Hour >= _endHour ? currentDayEndHour : appointment.EndDateTime;
                var duration = (end - start).TotalMinutes;
                // duration is a double, so the slot count is fractional. With 15-minute slots,
                // 8:00 to 9:10 is 70 minutes, and 70 / 15 ≈ 4.67 slots; the Duration passed in is
                // truncated to an int.
                var nbOfSlots = duration / slotDuration;
                var slot = new TimeSlotModel(appointment, (int)duration, nbOfSlots) { Index = appointment.IndexInList };

                slotsForDay.TimeSlotModels.Add(slot);
                // Part of its first slot already past at the start: a 9:40 start with 15-minute
                // slots gives 40 % 15 = 10, and 10 / 15 ≈ 0.67.
                slot.StartInSlot = start.Minute % (double)slotDuration / slotDuration;
            }

            return slotsForDay;
        }

        public void ComputeSlotPosition(IEnumerable<TimeSlotWrapperModel> slotsForDays)
        {
            foreach (var slotsForDay in slotsForDays)
            {
                ComputeSlotPosition(slotsForDay);
            }
        }

        public void ComputeSlotPosition(TimeSlotWrapperModel slotsForDay)
        {
            if (slotsForDay == null)
            {
                return;
            }

            var organizedDay = new List<TimeSlotModel>();
            var columns = new List<List<TimeSlotModel>> { new List<TimeSlotModel>() };

            // Places the longest appointments first, breaking ties by earlier start, then Status,
            // then HasAsset with false before true. ToArray fixes this order before any slot is
            // changed.
            foreach (var timeSlotModel in slotsForDay.TimeSlotModels.OrderByDescending(x => x.Duration).ThenBy(x => x.Appointment.StartDateTime).ThenBy(x => x.Appointment.Status).ThenBy(x => x.Appointment.HasAsset).ToArray())
            {
                // Read before a column is appended, so it equals the index a new column would get.
                var columnsCount = columns.Count;

                if (timeSlotModel.TryInsertIntoColumns(columns, out var index))
                {
                    // Overlap is strict and uses the raw appointment times, not the clamped ones,
                    // so an appointment ending at 10:00 does not collide with one starting at
                    // 10:00.
                    var collidersInColumns = organizedDay.Where(x => x.Appointment.StartDateTime < timeSlotModel.Appointment.EndDateTime && x.Appointment.EndDateTime > timeSlotModel.Appointment.StartDateTime).ToArray();
                    var nbOfSlotInParallel = Math.Max(timeSlotModel.NbOfSlotInParallel, collidersInColumns.Length);

                    // Raises every overlapping placed slot to at least the new count and never
                    // lowers a larger value. For example, two colliders give all three slots a
                    // count of at least 2.
                    Array.ForEach(collidersInColumns, x => { x.NbOfSlotInParallel = Math.Max(nbOfSlotInParallel, x.NbOfSlotInParallel); });

                    timeSlotModel.NbOfSlotInParallel = nbOfSlotInParallel;

                    organizedDay.Add(timeSlotModel);
                }
                else
                {
                    var newColumn = new List<TimeSlotModel>();

                    // The new column's index doubles as the parallel count. With one existing
                    // column, the slot goes to column 1 with NbOfSlotInParallel 1, and overlapping
                    // placed slots are raised to at least 1.
                    timeSlotModel.ColumnPosition = columnsCount;
                    timeSlotModel.NbOfSlotInParallel = columnsCount;
                    newColumn.Add(timeSlotModel);
                    columns.Add(newColumn);

                    organizedDay.Where(x => x.Appointment.StartDateTime < timeSlotModel.Appointment.EndDateTime && x.Appointment.EndDateTime > timeSlotModel.Appointment.StartDateTime)
                        .ToList()
                        .ForEach(x => { x.NbOfSlotInParallel = Math.Max(columnsCount, x.NbOfSlotInParallel); });

                    organizedDay.Add(timeSlotModel);
                }
            }
        }
    }
}
