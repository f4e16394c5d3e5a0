/*
 * Asks for the physician's parameters, sending the last known change date as lmd in the 'u'
 * sortable format. SetRestServiceResult runs right after the GET, and callers check the status it
 * records before they use the returned model.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using Mobile.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class ParametersWebService : WebServiceBase, IParametersWebService
    {
        private const string ParametersEndPoint = "/api/Parameters";

        public ParametersWebService(IRestService restService) : base(restService)
        {
        }

        /// <summary>
        /// Unchanged parameters come back as 304 (Status NotModified, IsSuccess false) with no model.
        /// </summary>
        public async Task<PhysicianParameters> GetIfNewer(DateTime lastUpdatedDate)
        {
            var result = await Client.Get<PhysicianParameters>($"{ParametersEndPoint}?lmd={lastUpdatedDate:u}");
            SetRestServiceResult();
            return result;
        }
    }
}
