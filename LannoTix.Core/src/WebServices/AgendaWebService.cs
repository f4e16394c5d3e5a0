/*
 * Wraps the agenda endpoints under /api/Agenda: week types are read with GET, while week
 * assignment and new slots are posted as JSON. For office-wide posts, Url adds an isOffice flag to
 * the query. Each request is followed by SetRestServiceResult before the method returns.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Agenda;
using Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class AgendaWebService : WebServiceBase, IAgendaService
    {
        private const string AgendaEndPoint = "/api/Agenda";

        public AgendaWebService(IRestService restService) : base(restService)
        {
        }

        /// <summary>
        /// An empty userId means the signed-in physician.
        /// </summary>
        public async Task<IEnumerable<AgendaConfigApi>> GetWeekTypes(string userId)
        {
            // A null userId is sent as an empty value, and the id is escaped so that any character
            // survives the query string.
            var result = await Client.Get<IEnumerable<AgendaConfigApi>>($"{AgendaEndPoint}/WeekTypes?userId={Uri.EscapeDataString(userId ?? string.Empty)}");
            SetRestServiceResult();
            return result;
        }

        public async Task AssignWeek(AssignConfigurationModel model, bool isOffice)
        {
            // The untyped response is dropped, so only the outcome recorded by
            // SetRestServiceResult remains.
            await Client.PostJson<object>(Url("AssignWeek", isOffice), model);
            SetRestServiceResult();
        }

        public async Task NewSlot(NewSlotModel model, bool isOffice)
        {
            await Client.PostJson<object>(Url("NewSlot", isOffice), model);
            SetRestServiceResult();
        }

        // With isOffice the model names the physician of the office it is for.
        private static string Url(string action, bool isOffice) => $"{AgendaEndPoint}/{action}" + (isOffice ? "?isOffice=true" : string.Empty);
    }
}
