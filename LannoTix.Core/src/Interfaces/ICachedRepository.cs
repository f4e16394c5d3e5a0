/*
 * Refresh contract with a force flag, returning a web service base asynchronously.
 */
using LannoTix.Core.Interfaces.WebServices;

namespace LannoTix.Core.Interfaces;

public interface ICachedRepository
{
    Task<IWebServiceBase> Refresh(bool force);
}
