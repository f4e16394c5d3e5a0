/*
 * Fetches prescribers changed since a given time and sends one edited prescriber back, adding an
 * office flag to the query when the user's settings ask for office sync, then records the REST
 * result after each call.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;

namespace LannoTix.Core.WebServices
{
    public class PrescriberWebService : WebServiceBase, IPrescriberWebService
    {
        const string EndPoint = "/api/Prescriber";

        public PrescriberWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<IEnumerable<Prescriber>> LastFrom(DateTime lastUpdatedDate)
        {
            // The "u" format writes a sortable yyyy-MM-dd HH:mm:ssZ string without converting to
            // UTC.
            var url = $"{EndPoint}?lmd={lastUpdatedDate:u}";

            // The flag is joined with & because lmd already opened the query string.
            if (UserSettings.Current.SyncOffice)
                url += "&isOffice=true";

            var result = await Client.Get<IEnumerable<Prescriber>>(url, true);

            SetRestServiceResult();

            return result;
        }

        public async Task Update(Prescriber model)
        {
            var url = EndPoint;

            // Here the flag opens the query string, so it takes ? instead.
            if (UserSettings.Current.SyncOffice)
                url += "?isOffice=true";

            await Client.PutJson<object>(url, model, true);

            SetRestServiceResult();
        }
    }
}
