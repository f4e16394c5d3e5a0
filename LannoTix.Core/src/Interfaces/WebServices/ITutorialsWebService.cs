/*
 * Returns all tutorial documentation titles as a tree under one Node.
 */
using LannoTix.Core.Models.Api;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface ITutorialsWebService : IWebServiceBase
	{
		Task<Node<DocumentationTitleApi>> All();
	}
}
