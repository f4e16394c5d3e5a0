/*
 * Calls the note endpoints to list notes changed since a date, and to create, edit and delete a
 * single note. Each request is followed by SetRestServiceResult, so callers read the outcome from
 * the base class rather than from a return value.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class NoteWebService : WebServiceBase, INoteWebService
    {
        private const string NoteEndPoint = "/api/Note";

        public NoteWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<IEnumerable<NoteApi>> LastFrom(DateTime lastUpdatedDate)
        {
            var url = $"{NoteEndPoint}?lmd={lastUpdatedDate:u}";

            if (UserSettings.Current.SyncOffice)
                url += "&isOffice=true";

            var result = await Client.Get<IEnumerable<NoteApi>>(url);
            SetRestServiceResult();
            return result;
        }

        public async Task Create(NoteApi model, bool isOffice)
        {
            var url = NoteEndPoint;
            // The base URL has no query yet, so the office flag opens it with '?'. In LastFrom it
            // follows lmd with '&' instead.
            if (isOffice)
                url += "?isOffice=true";

            await Client.PostJson<object>(url, model);
            SetRestServiceResult();
        }

        public async Task Update(EditNoteApi model)
        {
            await Client.PutJson<object>(NoteEndPoint, model);
            SetRestServiceResult();
        }

        public async Task Delete(int id, bool isAppointment)
        {
            // Booleans format as True or False, so id 12 of an appointment gives
            // ?id=12&isAppointment=True.
            await Client.Delete<object>($"{NoteEndPoint}?id={id}&isAppointment={isAppointment}");
            SetRestServiceResult();
        }
    }
}
