/*
 * Describes an appointment payload that carries a prescription and its prescriber, taking the
 * prescriber fields from IPrescriberModel.
 */
using LannoTix.Core.Models.Db;
using System.Collections.Generic;

namespace LannoTix.Core.Interfaces.Api
{
    public interface IAppointmentPrescriptions : IPrescriberModel
	{
        public Prescription Prescription { get; set; }
        public bool IsNewPrescription { get; set; }
        List<int> PrescriptionIds { get; set; }
	}
}
