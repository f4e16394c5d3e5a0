/*
 * Static HTTP helpers. PostAsync serialises an object to JSON and posts it to the route mapped
 * from an ApiAccessPoint, using a new HttpClient each time. The client's base address comes from
 * APPOINTMENTS_URL or a default, and its timeout is LogHelper.TimeOut. Failures are turned into
 * status codes instead of exceptions. BuildMultipartFileRequestContent builds an upload body from
 * an optional JSON part and the file at the model's local path, wrapped so progress is reported to
 * the model.
 */
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class WebApiHelper
    {
        public static async Task<HttpResponseMessage> PostAsync(Object myObject, ApiAccessPoint apiAccessPoint)
        {
            var jsonString = JsonConvert.SerializeObject(myObject);
            Exception exception = null;
            
            try
            {
                // The client is disposed after each call, so no connection state carries over
                // between posts.
                using (var client = HttpClient(LogHelper.TimeOut))
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    
                    StringContent jContent = new StringContent(jsonString, Encoding.UTF8, "application/json");
                    var url = AccessPoint.ApiName[apiAccessPoint];
                    var httpResponse = await client.PostAsync(url, jContent);
                    
                    // The body is read and discarded. The caller gets the response object with its
                    // status.
                    await httpResponse.Content.ReadAsStringAsync();
                    return httpResponse;
                }
            }
            catch (WebException ex)
            {
                // A WebException with any status other than Success becomes 503 Service
                // Unavailable. One reporting Success is rethrown.
                if (ex.Status != WebExceptionStatus.Success)
                    return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
                
                throw;
            }
            catch (TaskCanceledException)
            {
                // A timeout surfaces as TaskCanceledException and is reported to the caller as
                // 404.
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
            catch (Exception ex)
            {
                // Any other error, including HttpRequestException, is kept so it can be logged
                // after the try block.
                exception = ex;
            }

            try
            {
                // The error is logged under "Login" with the signed-in username, or the last
                // username used when no one is signed in.
                var username = UserSettings.Current?.Username ?? GlobalSettings.Current?.LastUsername;
                await LogHelper.ReportErrorOrSave(exception, "Login", username);
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
            catch (Exception logException)
            {
                // Logging failures are swallowed, so the caller still gets 404.
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
        }

        private static HttpClient HttpClient(TimeSpan timeOut)
        {
            // The route taken from AccessPoint.ApiName is resolved against this base address;
            // APPOINTMENTS_URL points it at another server.
            Uri uri = new Uri(Environment.GetEnvironmentVariable("APPOINTMENTS_URL") ?? "https://appointments.example/");

            HttpClient client = new HttpClient()
            {
                BaseAddress = uri,
                Timeout = timeOut
            };
            return client;
        }

        /// <summary>
        /// The part names "data" and "files" are the form field names the server receives.
        /// </summary>
        public static async Task<MultipartFormDataContent> BuildMultipartFileRequestContent(object data, IProgessable model)
        {
            var multipartContent = new MultipartFormDataContent();

            if (data != null)
            {
                var jsonData = JsonConvert.SerializeObject(data);
                var dataContent = new StringContent(jsonData, Encoding.UTF8, "application/json");
                // With null data, the body holds only the file part.
                multipartContent.Add(dataContent, "data", "data.json");
            }

            var streamFile = await MobileUnity.Resolve<IFileService>().OpenAsync(FileAccess.Read, model.LocalPath, CancellationToken.None);
            var fileName = Path.GetFileName(model.LocalPath);
            var streamContent = new ProgressableStreamContent( streamFile, model );
            // The extension is taken from the last dot in the whole path, dot included. For
            // example, "img/photo.jpg" yields ".jpg". A path with no dot sets no Content-Type on
            // the file part.
            int lastDotPosition = model.LocalPath.LastIndexOf('.');
            if (lastDotPosition != -1)
            {
                var extension = model.LocalPath.Substring(lastDotPosition,model.LocalPath.Length - lastDotPosition);
                // Extensions MimeAssistant does not recognise fall back to "unknown/unknown".
                streamContent.Headers.ContentType = new MediaTypeHeaderValue(MimeAssistant.GetMimeType(extension, "unknown/unknown"));
            }

            multipartContent.Add(streamContent, "files", fileName);
            return multipartContent;
        }
    }
}
