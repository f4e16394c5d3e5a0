/*
 * Physician document web calls: fetch files changed since a date, delete several by id with a bool
 * result, upload from the view model, and update one file.
 */
using Mobile.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Documents;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IDocumentWebService : IWebServiceBase
	{
		Task<IEnumerable<PhysicianFile>> LastFrom(DateTime lastUpdatedDate);

		Task<bool> Delete(int[] ids);

		Task<ApiFileInfo> Upload(UploadFileViewModel model);

		Task Update(PhysicianFile model);
	}
}
