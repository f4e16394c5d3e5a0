/*
 * Wraps an Appointment for compact JSON, giving each property a short key and reading most values
 * straight from the wrapped object. Asset and motive relations are projected into slot objects,
 * and the physician is turned into text, at construction. ToArray gives an even shorter positional
 * form, used inside TimeSlotModel.ToArray, in which flags become 0 or 1 and the start time becomes
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Agenda
{
    public class TimeAppointment
    {
        /// <summary>
        /// Most properties read through this field on each access and follow later changes to the
        /// appointment; Assets, Motives and Physician are fixed when the wrapper is built.
        /// </summary>
        private readonly Appointment _appointment;

        public TimeAppointment(Appointment appointment)
        {
            _appointment = appointment;
            // Select is lazy, so new slot objects are made on each enumeration; a null relation
            // list leaves the property null, not empty.
            Assets = appointment.Assets?.Select(x => new AppointmentAssetSlot(x));
            Motives = appointment.Motives?.Select(x => new AppointmentMotiveSlot(x));

            Physician = appointment.Physician?.ToString();
        }

        [JsonProperty(PropertyName = "ed")]
        public System.DateTime EndDateTime
        {
            get => _appointment.EndDateTime;
            // Both date setters write through to the wrapped appointment, so moving a slot changes
            // the Appointment itself.
            set => _appointment.EndDateTime = value;
        }

        [JsonProperty(PropertyName = "a")]
        public IEnumerable<AppointmentAssetSlot> Assets { get; set; }

        [JsonProperty(PropertyName = "m")]
        public IEnumerable<AppointmentMotiveSlot> Motives { get; set; }

        [JsonProperty(PropertyName = "b")]
        public bool BillReminder => _appointment.BillReminder;

        [JsonProperty(PropertyName = "st")]
        public AppointmentStatus Status => _appointment.Status;

        [JsonProperty(PropertyName = "sd")]
        public System.DateTime StartDateTime
        {
            get => _appointment.StartDateTime;
            set => _appointment.StartDateTime = value;
        }

        [JsonProperty(PropertyName = "ip")]
        public bool IsPrivate => _appointment.IsPrivate;

        [JsonProperty(PropertyName = "p")]
        public string PhysicianId => _appointment.PhysicianId;

        [JsonProperty(PropertyName = "pn")]
        public string Physician { get; }

        [JsonProperty(PropertyName = "i")]
        public int Id => _appointment.Id;

        [JsonProperty(PropertyName = "s")]
        public string Subject => _appointment.Subject;

        /// <summary>
        /// True only for a non-empty description; null and "" both give false.
        /// </summary>
        [JsonProperty(PropertyName = "hd")]
        public bool HasDescription => !string.IsNullOrEmpty(_appointment.Description);

        [JsonProperty(PropertyName = "ib")]
        public bool IsBlocked => _appointment.IsBlocked;

        [JsonProperty(PropertyName = "ih")]
        public bool IsAtHome => _appointment.IsAtHome;

        [JsonProperty(PropertyName = "c")]
        public int Count => _appointment.Count;

        [JsonProperty(PropertyName = "ha")]
        public bool HasAsset => _appointment.HasAsset;

        [JsonProperty(PropertyName = "io")]
        public bool IsFromOnline => _appointment.IsFromOnline;

        [JsonProperty(PropertyName = "pa")]
        public int? PatientId => _appointment.PatientId;

        [JsonProperty(PropertyName = "d")]
        public string Description => _appointment.Description;

        [JsonIgnore]
        public Appointment Appointment => _appointment;

        /// <summary>
        /// Element order is what readers of the array rely on; EndDateTime, PhysicianId, HasAsset,
        /// IsFromOnline and Description are left out. "H:mm" gives 24-hour time with no leading
        /// zero, e.g. 9:05 or 14:30.
        /// </summary>
        public System.Array ToArray()
        {
            return new object[]
            {
                Assets,
                Motives,
                BillReminder ? 1 : 0,
                Status,
                StartDateTime.ToString("H:mm"),
                IsPrivate ? 1 : 0,
                Physician,
                Id,
                Subject,
                HasDescription ? 1 : 0,
                IsBlocked ? 1 : 0,
                IsAtHome ? 1 : 0,
                Count,
                PatientId
            };
        }
    }
}
