/*
 * Defines compact DTOs for office SMS data: appointments, patients and physician colors, plus
 * patient counts and phone lists. AppointmentSmsDTO and PhysicianSMSColorDTO convert themselves
 * into the app's Appointment and Physician models, which SmsOffice uses to rebuild full
 * appointments.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{

    public class AppointmentSmsDTO
    {
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "s")]
        public string Subject { get; set; }
        [JsonProperty(PropertyName = "sa")]
        public AppointmentStatus Status { get; set; }
        [JsonProperty(PropertyName = "st")]
        public DateTime StartDateTime { get; set; }
        [JsonProperty(PropertyName = "et")]
        public DateTime EndDateTime { get; set; }
        /// <summary>
        /// Must match a PhysicianSMSColorDTO.ApplicationUserId when SmsOffice resolves physicians,
        /// or the lookup there throws.
        /// </summary>
        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "paid")]
        public int? PatientId { get; set; }
        [JsonProperty(PropertyName = "pa")]
        public Patient Patient { get; set; }
        [JsonProperty(PropertyName = "ih")]
        public bool IsAtHome { get; set; }
        [JsonProperty(PropertyName = "b")]
        public bool BillReminder { get; set; }

        /// <summary>
        /// Builds the Appointment through its subject, start and end constructor, then copies the
        /// other fields and stores the caller's isForOfficeSMS flag. The Patient reference is
        /// assigned as is.
        /// </summary>
        public Appointment ToAppointment(bool isForOfficeSMS)
        {
            return new Appointment(Subject, StartDateTime, EndDateTime)
            {
                Id = Id,
                Status = Status,
                PhysicianId = PhysicianId,
                PatientId = PatientId,
                Patient = Patient,
                IsAtHome = IsAtHome,
                IsForOfficeSMS = isForOfficeSMS,
                BillReminder = BillReminder
            };
        }
    }

    public class PatientSmsDTO
    {
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "n")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "pn")]
        public List<PhoneNumber> PhoneNumbers { get; set; }
    }

    public class PhysicianSMSColorDTO
    {
        [JsonProperty(PropertyName = "aid")]
        public string ApplicationUserId { get; set; }
        [JsonProperty(PropertyName = "col")]
        public SlotColor PhysicianColor { get; set; }
        [JsonProperty(PropertyName = "n")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string FirstName { get; set; }

        /// <summary>
        /// Copies only the id, color and names; other Physician properties keep their defaults.
        /// </summary>
        public Physician ToPhysician() => new Physician()
        {
            ApplicationUserId = ApplicationUserId,
            PhysicianColor = PhysicianColor,
            LastName = LastName,
            FirstName = FirstName
        };
    }

    public class PatientsSmsModel
    {
        /// <summary>
        /// Both counts are plain integers; nothing here keeps PatientsWithMobile at or below
        /// PatientsCount.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public int PatientsCount { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int PatientsWithMobile { get; set; }
    }

    /// <summary>
    /// Wraps a phone number list in an object under key a.
    /// </summary>
    public class PatientPhone
    {
        [JsonProperty(PropertyName = "a")]
        public IEnumerable<PhoneNumber> PhoneNumbers { get; set; }
    }
}
