/*
 * Shared by the web service interfaces: a REST client, a success flag, a message and an HTTP
 * status.
 */
using Mobile.Core.Interfaces;
using System.Net;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IWebServiceBase
	{
        IRestService Client { get; }

		bool IsSuccess { get; }

		string Message { get; }

		HttpStatusCode Status { get; }
	}
}
