/*
 * Office web calls that return the office's physicians and the shared physicians with their SMS
 * colour data.
 */
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IOfficeWebService : IWebServiceBase
	{
		Task<OfficePhysicians> Physicians();
		Task<List<PhysicianSMSColorDTO>> AllPhysiciansShared();
	}
}
