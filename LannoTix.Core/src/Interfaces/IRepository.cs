/*
 * Parameterless refresh returning a web service base; ICachedRepository adds a force flag.
 */
using LannoTix.Core.Interfaces.WebServices;
namespace LannoTix.Core.Interfaces;

public interface IRepository{
    Task<IWebServiceBase> Refresh();
}
