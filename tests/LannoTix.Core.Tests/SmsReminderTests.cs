/*
 * Checks which appointments SmsService.AppointmentsToRemind picks and how the reminder text is
 * built, against a local store filled with fixed rows. Each selection test opens the store under
 * its own user name, adds appointments, SMS log items and phone numbers in one LocalStore.Add
 * call, then asks for one trigger with four flags and compares the returned ids in order. The text
 * test sets UserSettings.Current.OfficePhysicians, lets SetOfficeNames pick the office for the
 * appointment's weekday, then expands the placeholders.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using Xunit;

namespace LannoTix.Core.Tests
{
    /// <summary>Which appointments the automatic SMS reminders pick, and the text they send.</summary>
    public class SmsReminderTests
    {
        /// <summary>
        /// Midnight at the start of tomorrow, computed once when the class loads; the rows below
        /// are hour offsets from it.
        /// </summary>
        private static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

        /// <summary>
        /// Builds a 30-minute appointment that is confirmed and for patient 1 unless the caller
        /// says otherwise; its subject carries the id.
        /// </summary>
        private static Appointment Rdv(int id, string physician, DateTime start, AppointmentStatus status = AppointmentStatus.Confirmed, int patient = 1) =>
            new() { Id = id, PhysicianId = physician, PatientId = patient, Subject = "Patient " + id, StartDateTime = start, EndDateTime = start.AddMinutes(30), Status = status };

        /// <summary>
        /// Tomorrow: two physicians' confirmed appointments, one to confirm, one private, one at
        /// home, one already reminded (flag), one already reminded (SMS log); and one the day after.
        /// Patient 1 has a mobile, patient 2 only a landline.
        /// </summary>
        private static async Task OpenStoreWithTomorrowsAppointments(string user)
        {
            await LocalStore.Open(user);
            // Id 8 is kept in a variable because the SMS log item below refers to it; that
            // Reminder log entry, not a flag, is what keeps it out of the plain selection.
            var reminded = Rdv(8, "a", Tomorrow.AddHours(16));
            await LocalStore.Add(
                Rdv(1, "a", Tomorrow.AddHours(10)),
                Rdv(2, "a", Tomorrow.AddHours(11), AppointmentStatus.ToBeConfirmed),
                new Appointment { Id = 3, PhysicianId = "a", PatientId = 1, StartDateTime = Tomorrow.AddHours(12), EndDateTime = Tomorrow.AddHours(13), Status = AppointmentStatus.Confirmed, IsPrivate = true },
                new Appointment { Id = 4, PhysicianId = "a", PatientId = 1, StartDateTime = Tomorrow.AddHours(13), EndDateTime = Tomorrow.AddHours(14), Status = AppointmentStatus.Confirmed, HasSentReminder = true },
                new Appointment { Id = 5, PhysicianId = "a", PatientId = 1, StartDateTime = Tomorrow.AddHours(15), EndDateTime = Tomorrow.AddHours(16), Status = AppointmentStatus.Confirmed, IsAtHome = true },
                Rdv(6, "a", Tomorrow.AddDays(1).AddHours(10)),
                Rdv(7, "a", Tomorrow.AddHours(14), patient: 2),
                reminded,
                Rdv(9, "b", Tomorrow.AddHours(9)),
                new SmsLogItem(DateTime.Now, null, reminded, "0612345678") { SmsType = SmsType.Reminder },
                new PhoneNumber { Id = 1, PatientId = 1, Phone = "06 12 34 56 78", PhoneNumberType = PhoneNumberType.Mobile },
                new PhoneNumber { Id = 2, PatientId = 2, Phone = "01 23 45 67 89", PhoneNumberType = PhoneNumberType.Main });
        }

        [Fact]
        public void The_day_before_reminders_take_tomorrows_confirmed_appointments_not_yet_reminded()
        {
            OpenStoreWithTomorrowsAppointments("sms-day-before").Wait();

            // With all four flags false, 2 (to confirm), 3 (private), 4 (flagged), 6 (day after)
            // and 8 (logged) are left out, while 5, a home visit, stays in.
            var appointments = SmsService.AppointmentsToRemind(MobileSmsTrigger.LaunchTheDayBeforeAt19, false, false, false, false).Result;

            // By physician, then by time; the phone to remind is the patient's mobile.
            Assert.Equal(new[] { 1, 7, 5, 9 }, appointments.Select(x => x.Id));
            // The reminder phone is patient 1's mobile exactly as stored, spaces included;
            // appointment 7's patient has only a Main number, so it stays in the list but without
            // a phone.
            Assert.Equal("06 12 34 56 78", appointments[0].ReminderPhone);
            Assert.False(appointments[1].HasPhone);
        }

        [Fact]
        public void The_options_add_appointments_to_confirm_and_reminded_ones_and_leave_out_home_visits()
        {
            OpenStoreWithTomorrowsAppointments("sms-options").Wait();

            // With the first, second and fourth flags set, 2, 4 and 8 join the list and 5 leaves
            // it; 3 and 6 still stay out.
            var appointments = SmsService.AppointmentsToRemind(MobileSmsTrigger.LaunchTheDayBeforeAt19, true, true, false, true).Result;

            Assert.Equal(new[] { 1, 2, 4, 7, 8, 9 }, appointments.Select(x => x.Id));
        }

        [Fact]
        public void Today_reminders_take_only_appointments_still_to_come()
        {
            LocalStore.Open("sms-today").Wait();
            var now = DateTime.Now;
            // One appointment started 30 minutes ago and one starts in 30 minutes, so the Today
            // trigger is compared against the current time, not just the date.
            LocalStore.Add(Rdv(1, "a", now.AddMinutes(-30)), Rdv(2, "a", now.AddMinutes(30))).Wait();

            var appointments = SmsService.AppointmentsToRemind(MobileSmsTrigger.Today, false, false, false, false).Result;

            Assert.Equal(new[] { 2 }, appointments.Select(x => x.Id));
        }

        [Fact]
        public void The_reminder_text_gives_the_date_hour_physician_and_the_office_of_that_day()
        {
            LocalStore.Open("sms-text").Wait();
            // Physician "a" works at the Parc office on Tuesdays and at the Gare office otherwise.
            UserSettings.Current.OfficePhysicians = new OfficePhysicians
            {
                PhysicianOfficeRelations =
                [
                    new OfficeRelationApi { PhysicianId = "a", OfficeId = 1, Filters = [new WeekDayFilter { WeekDayFlags = DayFilterFlag.Monday | DayFilterFlag.Wednesday, Start = DateTime.Today.AddHours(8), End = DateTime.Today.AddHours(19) }] },
                    new OfficeRelationApi { PhysicianId = "a", OfficeId = 2, Filters = [new WeekDayFilter { WeekDayFlags = DayFilterFlag.Tuesday, Start = DateTime.Today.AddHours(8), End = DateTime.Today.AddHours(19) }] }
                ],
                AllOffices = [new OfficeApi { Id = 1, Name = "Cabinet de la Gare" }, new OfficeApi { Id = 2, Name = "Cabinet du Parc" }]
            };
            // Its 10:05 start lies inside the 8 to 19 hour window of both relations, so the
            // weekday flags alone choose office 2.
            var tuesday = Rdv(1, "a", new DateTime(2026, 3, 3, 10, 5, 0));
            tuesday.PhysicianName = "Martin Paul";

            // SetOfficeNames runs first so that %%c has an office name to write.
            new List<Appointment> { tuesday }.SetOfficeNames();
            // %%d becomes the French weekday, day, month and time; %%h the time alone as 10h05;
            // %%c the office; %%p PhysicianName.
            var text = tuesday.FormatSmsText("Rendez-vous le %%d (%%h) au %%c avec %%p.");

            Assert.Equal("Rendez-vous le mardi 3 mars à 10h05 (10h05) au Cabinet du Parc avec Martin Paul.", text);
        }
    }
}
