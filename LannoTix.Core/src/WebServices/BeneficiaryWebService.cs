using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using Mobile.Core.Interfaces;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class BeneficiaryWebService : WebServiceBase, IBeneficiaryWebService
    {
        private const string BeneficiaryEndPoint = "/api/Beneficiary";

        public BeneficiaryWebService(IRestService restService) : base(restService)
        {
        }

        /// <summary>
        /// A PatientId of 0 creates the patient read from the card.
        /// </summary>
        public async Task<PatientApiResult> CreateOrUpdate(BeneficiaryApiModel model)
        {
            var result = await Client.PostJson<PatientApiResult>(BeneficiaryEndPoint, model);
            SetRestServiceResult();
            return result;
        }

        /// <summary>
        /// Unlinks the card from the patient.
        /// </summary>
        public async Task Remove(int patientId)
        {
            await Client.Delete<object>($"{BeneficiaryEndPoint}?patientId={patientId}");
            SetRestServiceResult();
        }
    }
}
