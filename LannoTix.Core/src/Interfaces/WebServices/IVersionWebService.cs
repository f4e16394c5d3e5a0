using LannoTix.Core.Models.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
    public interface IVersionWebService : IWebServiceBase
    {
        /// <summary>
        /// Returns the last version for ios, android and phone
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<ApplicationVersion>> LastVersions();
    }
}
