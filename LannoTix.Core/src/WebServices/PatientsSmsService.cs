/*
 * Queries the patients SMS endpoint in two shapes from the same filters: GetSummary reads the
 * Summary route, and GetFull reads the base route for the phone list. Both build their query with
 * Query, which formats invariantly. Booleans become True or False and dates become yyyy-MM-dd. The
 * physician id is URI-escaped, and a null id becomes an empty value.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class PatientsSmsService : WebServiceBase, IPatientsSmsService
    {
        private const string PatientsSmsEndPoint = "/api/PatientsSms";

        public PatientsSmsService(IRestService restService) : base(restService)
        {
        }

        public async Task<PatientsSmsModel> GetSummary(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end, string physicianId)
        {
            // For example, isOffice true, withComingAppointment false, both dates null and
            // physician id "a b" give
            // isOffice=True&withComingAppointment=False&start=&end=&physicianId=a%20b.
            var result = await Client.Get<PatientsSmsModel>($"{PatientsSmsEndPoint}/Summary?{Query(isOffice, withComingAppointment, start, end, physicianId)}");
            SetRestServiceResult();
            return result;
        }

        public async Task<IEnumerable<PatientPhone>> GetFull(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end, string physicianId)
        {
            var result = await Client.Get<IEnumerable<PatientPhone>>($"{PatientsSmsEndPoint}?{Query(isOffice, withComingAppointment, start, end, physicianId)}");
            SetRestServiceResult();
            return result;
        }

        // A null date is sent empty: that side of the range stays open.
        private static string Query(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end, string physicianId) =>
            FormattableString.Invariant($"isOffice={isOffice}&withComingAppointment={withComingAppointment}&start={start:yyyy-MM-dd}&end={end:yyyy-MM-dd}&physicianId={Uri.EscapeDataString(physicianId ?? string.Empty)}");
    }
}
