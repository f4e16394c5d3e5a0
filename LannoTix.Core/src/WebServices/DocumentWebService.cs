/*
 * Wraps the document REST endpoints: it lists documents changed since a date, deletes several by
 * id, uploads a new file with its details and updates an existing one. Each method sends one
 * request through the shared Client and then calls SetRestServiceResult. Delete reports its
 * outcome through IsSuccess rather than through a returned body.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Documents;
using Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class DocumentWebService : WebServiceBase, IDocumentWebService
    {
        private const string DocumentEndPoint = "/api/Document";

        public DocumentWebService(IRestService restService) : base(restService)
        {
        }

        /// <summary>
        /// Address of a document's file, for the download service.
        /// </summary>
        public static string FileUrl(int id) => $"{AppConfigMobile.BaseUrl}api/Document/File?id={id}";

        public async Task<IEnumerable<PhysicianFile>> LastFrom(DateTime lastUpdatedDate)
        {
            // The 'u' format writes the date as yyyy-MM-dd HH:mm:ss with a trailing Z. The office
            // flag is added with '&' because lmd has already opened the query string.
            var url = $"{DocumentEndPoint}?lmd={lastUpdatedDate:u}";

            if (UserSettings.Current.SyncOffice)
                url += "&isOffice=true";

            var result = await Client.Get<IEnumerable<PhysicianFile>>(url);
            SetRestServiceResult();
            return result;
        }

        public async Task<bool> Delete(int[] ids)
        {
            // Ids are joined with commas, so ids 3 and 7 give ?ids=3,7. An empty array sends ids=
            // with no value.
            await Client.Delete<object>($"{DocumentEndPoint}?ids={string.Join(",", ids)}");
            SetRestServiceResult();
            return IsSuccess;
        }

        /// <summary>
        /// Multipart body: the document's details ("data") and the file ("files").
        /// </summary>
        public async Task<ApiFileInfo> Upload(UploadFileViewModel model)
        {
            var content = await WebApiHelper.BuildMultipartFileRequestContent(new PhysicianFile(model.UploadFile), model);
            var result = await Client.PostJson<ApiFileInfo>(DocumentEndPoint, content);
            SetRestServiceResult();
            return result;
        }

        /// <summary>
        /// Title, note, patient note and visibility of the document.
        /// </summary>
        public async Task Update(PhysicianFile model)
        {
            await Client.PutJson<object>(DocumentEndPoint, model);
            SetRestServiceResult();
        }
    }
}
