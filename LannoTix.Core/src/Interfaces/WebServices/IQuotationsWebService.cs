/*
 * Fetches the QuotationInfo model through a web service.
 */
using Calnotia.Billing.Models;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IQuotationsWebService : IWebServiceBase
	{
		Task<QuotationInfo> Get();
	}
}
