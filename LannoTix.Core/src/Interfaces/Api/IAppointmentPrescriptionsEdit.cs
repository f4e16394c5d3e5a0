/*
 * Extends the appointment prescription contract with a list of prescription bookings and a
 * HandlePrescription flag.
 */
using LannoTix.Core.Models.Db;
using System.Collections.Generic;

namespace LannoTix.Core.Interfaces.Api
{
	public interface IAppointmentPrescriptionsEdit : IAppointmentPrescriptions
    {
		public List<PrescriptionBooking> Prescriptions { get; set; }
        public bool HandlePrescription { get; set; }
	}
}
