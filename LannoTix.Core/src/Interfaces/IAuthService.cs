/*
 * Authentication contract: Post exchanges a username and password for a login response, and both
 * test methods return a boolean token check.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Dto;

namespace LannoTix.Core.Interfaces;

public interface IAuthService:IWebServiceBase{
    Task<LoginResponseDTO> Post(string username, string password);
    Task<bool> TestToken();
    Task<bool> TestTokenWithPayload();
}
