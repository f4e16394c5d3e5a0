/*
 * Converts an office SMS payload into Appointment objects, attaching each appointment's physician
 * from the payload's physician list and setting its phone number.
 */
using LannoTix.Core.Models.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class SmsOffice
    {
        [JsonProperty(PropertyName = "a")]
        public IEnumerable<AppointmentSmsDTO> Appointments { get; set; }

        [JsonProperty(PropertyName = "b")]
        public IEnumerable<PhysicianSMSColorDTO> Physicians { get; set; }

        public async Task<List<Appointment>> ToAppointments()
        {
            // Keyed by ApplicationUserId; a duplicate or null id makes ToDictionary throw.
            var physicians = Physicians?.ToDictionary(x => x.ApplicationUserId, x => x.ToPhysician());
            var officeAppointments = new List<Appointment>();

            // Appointments must be non-null. Items are handled one at a time, awaiting
            // SetPhoneNumber for each, so the result keeps the input order.
            foreach (var item in Appointments)
            {
                var appointment = item.ToAppointment(isForOfficeSMS: true);
                if (physicians != null)
                {
                    // Throws KeyNotFoundException when an appointment's PhysicianId is not among
                    // the physicians.
                    appointment.SetPhysician(physicians[appointment.PhysicianId]);
                }

                await appointment.SetPhoneNumber(true);
                officeAppointments.Add(appointment);
            }

            return officeAppointments;
        }
    }
}
