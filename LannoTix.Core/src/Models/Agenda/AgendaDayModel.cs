/*
 * Holds one agenda day: its date, the appointments on it, a current-day flag and a user id. Notes
 * are assigned after construction through a settable property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Interfaces.Api;

namespace LannoTix.Core.Models.Agenda
{
    public class AgendaDayModel
    {
       
        public AgendaDayModel(DateTime date)
        {
            Date = date;
            // The date-only constructor gives an empty sequence rather than null, and leaves
            // IsCurrent false and UserId and Notes null.
            Appointments = Enumerable.Empty<Appointment>();
        }

        public AgendaDayModel(DateTime date, IEnumerable<Appointment> appointments, bool isCurrent, string userId)
        {
            Date = date;
            Appointments = appointments;
            IsCurrent = isCurrent;
            UserId = userId;
        }

        public DateTime Date { get; }
        public IEnumerable<Appointment> Appointments { get; }

        public IEnumerable<INote> Notes { get; set; }
        public bool IsCurrent { get; }
        public string UserId { get; }
    }
}
