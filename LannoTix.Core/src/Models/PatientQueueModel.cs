/*
 * Carries the data for one patient in a queue: the patient, physician relations, motives, weekday
 * filters, two date bounds and three flags.
 */
using System;
using LannoTix.Core.Models.Db;
using System.Collections.Generic;

namespace LannoTix.Core.Models
{
    public class PatientQueueModel
    {
        public int PatientId { get; set; }

        public Patient Patient { get; set; }

        public List<PhysicianPatientRelation> Relations { get; set; }

        public List<string> Motives { get; set; }

        public List<WeekDayFilter> QueueFilters { get; set; }

        public DateTime MaxCreationDate { get; set; }

        /// <summary>
        /// Nullable, unlike MaxCreationDate, so a missing confirmation bound can be expressed.
        /// </summary>
        public DateTime? MaxConfirmationDate { get; set; }

        public bool IsAtHome { get; set; }

        public bool IsUrgent { get; set; }

        public bool ShowPhysicians { get; set; }
    }
}
