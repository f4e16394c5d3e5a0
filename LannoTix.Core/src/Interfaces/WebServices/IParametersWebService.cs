using LannoTix.Core.Models.Db;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IParametersWebService : IWebServiceBase
	{
		/// <summary>
		/// Retourne une nouvelle version du modèle si plus récent
		/// </summary>
		/// <param name="lastUpdatedDate"></param>
		/// <returns></returns>
		Task<PhysicianParameters> GetIfNewer(DateTime lastUpdatedDate);
	}
}
