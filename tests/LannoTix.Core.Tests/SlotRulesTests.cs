using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using Mobile.Core.Helpers;
using Xunit;

namespace LannoTix.Core.Tests
{
    /// <summary>How the agenda lays out a day's appointments, and which resources they share.</summary>
    public class SlotRulesTests
    {
        private static readonly DateTime Day = new(2026, 3, 3);

        private static Appointment Rdv(int id, double fromHour, double toHour, AppointmentStatus status = AppointmentStatus.Confirmed) =>
            new() { Id = id, StartDateTime = Day.AddHours(fromHour), EndDateTime = Day.AddHours(toHour), Status = status };

        [Fact]
        public void Overlapping_appointments_share_the_width_and_the_agenda_hours_cut_them()
        {
            // A day shown from 8:00 to 20:00 in quarters of an hour.
            var helper = new AgendaSlotHelper(new AgendaInfoModel(new UserSettings()) { StartHour = 8, EndHour = 20, Step = 4 });
            var day = helper.ComputeTimeSlotsForDay([Rdv(1, 7.5, 8.5), Rdv(2, 9, 10), Rdv(3, 9.5, 10.5), Rdv(4, 10, 11), Rdv(5, 19.75, 20.5)]);

            helper.ComputeSlotPosition(day);

            var slots = day.TimeSlotModels.ToDictionary(x => x.Appointment.Id);
            // 9:30-10:30 overlaps both its neighbours and goes beside them; 10:00 starts when 9:00 ends.
            Assert.Equal((0, 1), (slots[2].ColumnPosition, slots[2].NbOfSlotInParallel));
            Assert.Equal((1, 1), (slots[3].ColumnPosition, slots[3].NbOfSlotInParallel));
            Assert.Equal((0, 1), (slots[4].ColumnPosition, slots[4].NbOfSlotInParallel));
            // Cut at 8:00 and at 20:00: 30 and 15 minutes, that is 2 and 1 quarters.
            Assert.Equal((30, 2d), (slots[1].Duration, slots[1].DurationInSlot));
            Assert.Equal((15, 1d), (slots[5].Duration, slots[5].DurationInSlot));
        }

        [Fact]
        public void A_resource_taken_by_an_overlapping_appointment_is_in_conflict()
        {
            LocalStore.Open("assets").Wait();
            LocalStore.Add(
                new Asset { Id = 1, Name = "Table" }, new Asset { Id = 2, Name = "Salle" },
                Rdv(1, 10, 11), Rdv(2, 10.5, 11.5), Rdv(3, 9, 10.25, AppointmentStatus.ToBeConfirmed),
                Rdv(4, 11, 12), Rdv(5, 10, 11, AppointmentStatus.Cancelled),
                new AppointmentAssetRelation { Id = 1, AppointmentId = 1, AssetId = 1 }, new AppointmentAssetRelation { Id = 2, AppointmentId = 1, AssetId = 2 },
                new AppointmentAssetRelation { Id = 3, AppointmentId = 2, AssetId = 1 }, new AppointmentAssetRelation { Id = 4, AppointmentId = 3, AssetId = 2 },
                new AppointmentAssetRelation { Id = 5, AppointmentId = 4, AssetId = 2 }, new AppointmentAssetRelation { Id = 6, AppointmentId = 5, AssetId = 1 }).Wait();
            var appointment = Rdv(1, 10, 11);
            MobileUnity.Resolve<AssetRepository>().FillAppointment(appointment).Wait();

            var assets = AppointmentHelper.GetAssetsBookingForAppointment(appointment).Result.ToDictionary(x => x.Text);

            // The table is also taken by a confirmed appointment; the room by one still to confirm
            // (the one after, back to back, and the cancelled one do not count).
            Assert.Equal((true, true, 1), (assets["Table"].BookingConflicts, assets["Table"].IsConflictedConfirmed, assets["Table"].ConflictsCount));
            Assert.Equal((true, false, 1), (assets["Salle"].BookingConflicts, assets["Salle"].IsConflictedConfirmed, assets["Salle"].ConflictsCount));
        }
    }
}
