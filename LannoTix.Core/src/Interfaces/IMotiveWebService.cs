using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
namespace LannoTix.Core.Interfaces;

public interface IMotiveWebService:IWebServiceBase
{
    Task<IEnumerable<Motive>> Get();
    /// <summary>
    /// Incremental fetch: lastUpdatedDate is a last-modified date and count limits how many records
    /// are returned.
    /// </summary>
    Task<IEnumerable<Motive>> Get(DateTime lastUpdatedDate, int count);
}
