/*
 * Reads the list of motives from the API, either plainly or with the device's last update date and
 * item count in the query; each call goes through the shared Client, then SetRestServiceResult
 * runs before the list is returned.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class MotiveWebService : WebServiceBase, IMotiveWebService
    {
        private const string MotiveEndPoint = "/api/Motive";

        public MotiveWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<IEnumerable<Motive>> Get()
        {
            var result = await Client.Get<IEnumerable<Motive>>(MotiveEndPoint);
            SetRestServiceResult();
            return result;
        }

        /// <summary>
        /// The answer is always the whole list; lastUpdatedDate and count only tell the server what the device holds.
        /// </summary>
        public async Task<IEnumerable<Motive>> Get(DateTime lastUpdatedDate, int count)
        {
            // The u format writes the date as a sortable pattern ending in Z, without converting
            // it to universal time.
            var result = await Client.Get<IEnumerable<Motive>>($"{MotiveEndPoint}?lmd={lastUpdatedDate:u}&count={count}");
            SetRestServiceResult();
            return result;
        }
    }
}
