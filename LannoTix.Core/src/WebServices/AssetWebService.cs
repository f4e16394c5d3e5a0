/*
 * Reads the asset list from /api/Asset with one GET, calling SetRestServiceResult before returning
 * it, as the other services do.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using Mobile.Core.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class AssetWebService : WebServiceBase, IAssetWebService
    {
        private const string AssetEndPoint = "/api/Asset";

        public AssetWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<IEnumerable<Asset>> Get()
        {
            var result = await Client.Get<IEnumerable<Asset>>(AssetEndPoint);
            SetRestServiceResult();
            return result;
        }
    }
}
