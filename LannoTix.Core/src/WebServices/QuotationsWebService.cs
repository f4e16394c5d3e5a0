/*
 * Fetches quotation info from /api/Quotation with a GET, then copies the call's outcome into
 * IsSuccess, Message and Status before returning the result.
 */
using LannoTix.Core.Interfaces.WebServices;
using Mobile.Core.Interfaces;
using System.Threading.Tasks;
using Calnotia.Billing.Models;

namespace LannoTix.Core.WebServices
{
    public class QuotationsWebService : WebServiceBase, IQuotationsWebService
    {
        private const string EndPoint = "/api/Quotation";

        protected QuotationsWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<QuotationInfo> Get()
        {
            var quotationInfo = await Client.Get<QuotationInfo>(EndPoint);
            SetRestServiceResult();
            return quotationInfo;
        }
    }
}
