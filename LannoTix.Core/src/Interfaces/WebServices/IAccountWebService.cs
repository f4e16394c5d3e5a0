/*
 * Account web calls that create an account and send a Forgot request. The outcome is read from the
 * IWebServiceBase members.
 */
using LannoTix.Core.Models.Api;
using LannoTix.Core.ViewModels.Account;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IAccountWebService : IWebServiceBase
	{
		Task CreateAccount(CreateAccountViewModel model);
		Task Forgot(ForgotModel model);
	}
}
