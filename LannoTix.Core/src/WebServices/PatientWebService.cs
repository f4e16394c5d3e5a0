/*
 * Maps patient operations onto the patient endpoint. Single create and update share the base
 * route, using POST and PUT, and return a PatientSummary. The Bulk route does the same for many
 * patients at once and returns the server's string. Two GETs pull relations changed since the
 * given dates, and Summary posts a reminder model. Each method follows its request with
 * SetRestServiceResult, so the outcome of the last call is read from the base class.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Bulk;
using LannoTix.Core.Models.Api.PatientModels;
using LannoTix.Core.Models.Db;
using Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class PatientWebService : WebServiceBase, IPatientWebService
    {
        private const string PatientEndPoint = "/api/Patient";

        public PatientWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<PatientSummary> Create(PatientEditModelApi model)
        {
            var result = await Client.PostJson<PatientSummary>(PatientEndPoint, model);
            SetRestServiceResult();
            return result;
        }

        /// <summary>
        /// A removed relation comes back with its patient marked deleted.
        /// </summary>
        public async Task<IEnumerable<PhysicianPatientRelation>> LastRelations(DateTime lastUpdate)
        {
            var result = await Client.Get<IEnumerable<PhysicianPatientRelation>>($"{PatientEndPoint}/Relations?lmd={lastUpdate:u}");
            SetRestServiceResult();
            return result;
        }

        public async Task<OfficePatients> LastOfficeRelations(DateTime lastPatientUpdate, DateTime lastRelationUpdate)
        {
            // Patients and relations are tracked with separate dates, sent as plmd and rlmd, so
            // the two can advance independently.
            var result = await Client.Get<OfficePatients>($"{PatientEndPoint}/OfficeRelations?plmd={lastPatientUpdate:u}&rlmd={lastRelationUpdate:u}");
            SetRestServiceResult();
            return result;
        }

        public async Task<PatientSummary> Update(PatientEditModelApi model)
        {
            var result = await Client.PutJson<PatientSummary>(PatientEndPoint, model);
            SetRestServiceResult();
            return result;
        }

        public async Task<string> CreatePatients(BulkPatientModel model)
        {
            // This uses the same /Bulk route as UpdatePatients; only the verb, POST here and PUT
            // there, separates creation from update.
            var result = await Client.PostJson<string>($"{PatientEndPoint}/Bulk", model);
            SetRestServiceResult();
            return result;
        }

        public async Task<string> UpdatePatients(BulkPatientModel model)
        {
            var result = await Client.PutJson<string>($"{PatientEndPoint}/Bulk", model);
            SetRestServiceResult();
            return result;
        }

        public async Task<string> SendSummary(PatientReminderModel model)
        {
            var result = await Client.PostJson<string>($"{PatientEndPoint}/Summary", model);
            SetRestServiceResult();
            return result;
        }
    }
}
