/*
 * Base class for the web services. It holds the shared IRestService and snapshots the outcome of
 * its last call. Each service calls SetRestServiceResult straight after a client call, so
 * IsSuccess, Message and Status describe that call.
 */
using LannoTix.Core.Interfaces.WebServices;
using Mobile.Core.Interfaces;
using System.Net;

namespace LannoTix.Core.WebServices
{
    public class WebServiceBase : IWebServiceBase
    {
        public const string ApiBase = "/api";
        public IRestService Client { get; }
        public bool IsSuccess { get; private set; }
        public string Message { get; private set; }
        public HttpStatusCode Status { get; private set; }


        protected WebServiceBase(IRestService restService)
        {
            Client = restService;
        }

        /// <summary>
        /// On failure, the client's plain Message is replaced by GetErrorMessage, so Message
        /// carries the error text.
        /// </summary>
        protected void SetRestServiceResult()
        {
            IsSuccess = Client.IsSuccess;
            Message = Client.Message;
            Status = Client.Status;
            if (!IsSuccess)
            {
                var str = Client.GetErrorMessage();
                Message = str;
            }
        }
    }
}
