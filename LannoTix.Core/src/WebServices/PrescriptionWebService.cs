/*
 * Reads and updates prescriptions through the /api/Prescription endpoint. When
 * UserSettings.Current.SyncOffice is set, both calls add isOffice=true to the query. Each call
 * copies the client's outcome into the base class state before returning.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using Mobile.Core.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class PrescriptionWebService : WebServiceBase, IPrescriptionWebService
    {
        private const string EndPoint = "/api/Prescription";

        public PrescriptionWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<IEnumerable<Prescription>> LastFrom(DateTime lastUpdatedDate)
        {
            // The "u" format writes the date in universal sortable form ending in Z. It does not
            // convert the value to UTC first.
            var url = $"{EndPoint}?lmd={lastUpdatedDate:u}";
            if (UserSettings.Current.SyncOffice)
                url += "&isOffice=true";
            var result = await Client.Get<IEnumerable<Prescription>>(url);
            // The result is returned even on failure. Callers check IsSuccess and Message
            // afterwards.
            SetRestServiceResult();

            return result;
        }

        public async Task<object> Edit(PrescriptionModel model)
        {
            var url = EndPoint;
            // The "?" is needed because this URL has no query string yet, unlike LastFrom.
            if (UserSettings.Current.SyncOffice)
                url += "?isOffice=true";

            var result = await Client.PutJson<object>(url, model);

            SetRestServiceResult();
            return result;
        }
    }
}
