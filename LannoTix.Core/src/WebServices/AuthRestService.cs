using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Dto;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class AuthRestService : WebServiceBase, IAuthService
    {
        private const string AuthEndPoint = "/api/Auth";

        public AuthRestService(IRestService restService) : base(restService)
        {
        }

        /// <summary>
        /// Sent without a token: this is the call that gets one.
        /// </summary>
        public async Task<LoginResponseDTO> Post(string username, string password)
        {
            var response = await Client.PostJson<LoginResponseDTO>(AuthEndPoint, new ApiCredentials(username, password), false);
            SetRestServiceResult();
            return response;
        }

        /// <summary>
        /// True while the stored token is still accepted.
        /// </summary>
        public async Task<bool> TestToken()
        {
            await Client.Get<object>(AuthEndPoint);
            SetRestServiceResult();
            return IsSuccess;
        }

        /// <summary>
        /// Same check, sending the app and device details with it.
        /// </summary>
        public async Task<bool> TestTokenWithPayload()
        {
            var payload = new AuthPayload(MobileUnity.Resolve<IAppLocalInfo>());
            await Client.PostJson<object>($"{AuthEndPoint}/Payload", payload);
            SetRestServiceResult();
            return IsSuccess;
        }
    }
}
