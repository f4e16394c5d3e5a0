/*
 * Agenda web calls that fetch a user's week-type configurations, assign a week, and create a slot.
 * Both writes take an isOffice flag.
 */
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Agenda;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
    public interface IAgendaService : IWebServiceBase
    {
        Task<IEnumerable<AgendaConfigApi>> GetWeekTypes(string userId);
        Task AssignWeek(AssignConfigurationModel model, bool isOffice);
        Task NewSlot(NewSlotModel model, bool isOffice);
    }
}
