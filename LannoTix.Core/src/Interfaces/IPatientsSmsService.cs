/*
 * Patient SMS query contract: both methods take the same filters, an office flag, an
 * upcoming-appointment flag, an optional date range and a physician id; GetSummary returns a
 * summary model and GetFull returns the phone list.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;

namespace LannoTix.Core.Interfaces;

public interface IPatientsSmsService:IWebServiceBase{
    Task<PatientsSmsModel> GetSummary(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end, string physicianId);
    Task<IEnumerable<PatientPhone>> GetFull(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end, string physicianId);
}
