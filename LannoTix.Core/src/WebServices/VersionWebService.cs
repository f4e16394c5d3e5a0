/*
 * Asks /api/Version which application versions apply to this app. The query is built from the app
 * type and version name taken from IAppLocalInfo, and the versions are returned after the call's
 * outcome is recorded.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace LannoTix.Core.WebServices
{
    public class VersionWebService : WebServiceBase, IVersionWebService
    {
        private readonly IAppLocalInfo _appLocalInfo;
        private const string VersionEndPoint = "/api/Version";
        public VersionWebService(IRestService restService) : base(restService)
        {
            // Resolved once at construction, so the container must already have an IAppLocalInfo
            // registered.
            _appLocalInfo = MobileUnity.Resolve<IAppLocalInfo>();
        }

        public async Task<IEnumerable<ApplicationVersion>> LastVersions()
        {
            // The type parameter is the app type's GetHashCode value, and the version name is sent
            // as given.
            var url = $"{VersionEndPoint}?type={_appLocalInfo.AppType.GetHashCode()}&version={_appLocalInfo.VersionName}";
            var applicationVersions = await Client.Get<IEnumerable<ApplicationVersion>>(url,false);
            SetRestServiceResult();
            return applicationVersions;
        }
    }
}
