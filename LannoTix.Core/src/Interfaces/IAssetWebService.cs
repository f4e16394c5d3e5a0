/*
 * Web service contract that returns the asset list asynchronously, built on the shared web service
 * base.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
namespace LannoTix.Core.Interfaces;

public interface IAssetWebService:IWebServiceBase
{
    Task<IEnumerable<Asset>> Get();
}
