/*
 * Posts one numbered data file of an export to the bridge endpoint. UploadDataFiles wraps the file
 * counters and the software source in a DataFileModel and has WebApiHelper build the multipart
 * body around the progress object. It then posts that body, calls SetRestServiceResult and returns
 * the server's file info.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Bridge;
using LannoTix.Core.Models.Bridge;
using Mobile.Core.Interfaces;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class BridgeWebService : WebServiceBase, IBridgeWebService
    {
        private const string BridgeEndPoint = "/api/Bridge";

        public BridgeWebService(IRestService restService) : base(restService)
        {
        }

        /// <summary>
        /// Sends one data file of an export (current of total), as a multipart body: "data" then "files".
        /// </summary>
        public async Task<ApiFileInfo> UploadDataFiles(IProgessable progessable, int total, int current, SoftwareSource source)
        {
            var data = new DataFileModel { TotalFiles = total, CurrentFile = current, SoftwareSource = source };
            var content = await WebApiHelper.BuildMultipartFileRequestContent(data, progessable);
            var result = await Client.PostJson<ApiFileInfo>(BridgeEndPoint, content);
            SetRestServiceResult();
            return result;
        }
    }
}
