/*
 * Pushes an SMS bulk log and reports success as a bool.
 */
using LannoTix.Core.Models.Db;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
    public interface ISmsTraceWebService
    {
        Task<bool> Push(SmsBulkLog model);
    }
}
