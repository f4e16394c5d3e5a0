/*
 * Posts an SMS bulk log to /api/SmsTrace and reports whether the client marked the call
 * successful. The response body is discarded.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using Mobile.Core.Interfaces;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class SmsTraceWebService : WebServiceBase, ISmsTraceWebService
    {
        private const string SmsTraceEndPoint = "/api/SmsTrace";
        public SmsTraceWebService(IRestService restService) : base(restService)
        {

        }

        public async Task<bool> Push(SmsBulkLog model)
        {
            await Client.PostJson<object>(SmsTraceEndPoint, model);
            SetRestServiceResult();

            return IsSuccess;
        }
    }
}
