/*
 * Loads the tutorial tree, rooted in a Node of DocumentationTitleApi, from /api/Tutorials. It
 * copies the call's outcome into the base class state and returns the tree whatever the result.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using Mobile.Core.Interfaces;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class TutorialsWebService : WebServiceBase, ITutorialsWebService
    {
        private const string TutorialEndPoint = "/api/Tutorials";
        public TutorialsWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<Node<DocumentationTitleApi>> All()
        {
            var result = await Client.Get<Node<DocumentationTitleApi>>(TutorialEndPoint, false);
            SetRestServiceResult();

            return result;
        }
    }
}
