/*
 * Sends account-creation and forgot-password models as JSON POSTs through the REST client
 * inherited from WebServiceBase. The response is read as object and not returned, and each call
 * then runs SetRestServiceResult.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.ViewModels.Account;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class AccountWebService : WebServiceBase, IAccountWebService
    {
        private const string AccountEndPoint = "/api/account";
        private const string ForgotEndPoint = "/api/account/Forgot";

        #region Constructor
        public AccountWebService(Mobile.Core.Interfaces.IRestService restService) : base(restService) { }
        #endregion

        #region Methods
        public async Task CreateAccount(CreateAccountViewModel model)
        {
            // SetRestServiceResult runs only after the POST completes; if PostJson throws, it is
            // skipped and the exception reaches the caller.
            await this.Client.PostJson<object>(AccountEndPoint, model, false);
            SetRestServiceResult();
        }

        public async Task Forgot(ForgotModel model)
        {
            await this.Client.PostJson<object>(ForgotEndPoint, model, false);
            SetRestServiceResult();
        }
        #endregion
    }
}
