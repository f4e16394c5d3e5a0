/*
 * Makes two GETs under the office endpoint: one returns the office's physicians, the other a list
 * of PhysicianSMSColorDTO for shared physicians. After each request, SetRestServiceResult runs
 * before the deserialised result is returned.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using Mobile.Core.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class OfficeWebService : WebServiceBase, IOfficeWebService
    {
        private const string OfficeEndPoint = "/api/Office";

        public OfficeWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<OfficePhysicians> Physicians()
        {
            var result = await Client.Get<OfficePhysicians>($"{OfficeEndPoint}/Physicians");
            SetRestServiceResult();
            return result;
        }

        public async Task<List<PhysicianSMSColorDTO>> AllPhysiciansShared()
        {
            var result = await Client.Get<List<PhysicianSMSColorDTO>>($"{OfficeEndPoint}/SharedPhysicians");
            SetRestServiceResult();
            return result;
        }
    }
}
