/*
 * Beneficiary web calls that create or update from an API model, returning a patient result, or
 * remove by patient id.
 */
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IBeneficiaryWebService : IWebServiceBase
	{
		Task<PatientApiResult> CreateOrUpdate(BeneficiaryApiModel model);
		Task Remove(int patientId);
	}
}
