/*
 * Uploads bridge data files for a software source and reports progress through the progessable,
 * using the total and current counts.
 */
using Mobile.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Bridge;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IBridgeWebService : IWebServiceBase
	{
		Task<ApiFileInfo> UploadDataFiles(IProgessable progessable, int total, int current, SoftwareSource source);
	}
}
