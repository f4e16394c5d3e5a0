/*
 * Sends JSON requests to one base address and records on the instance how the latest call went.
 * The four verb methods all go through Send. Send builds the request, adds the device-id and
 * bearer headers from providers read on each call, and then either deserializes the body or keeps
 * it in _errorContent. GetErrorMessages and GetErrorMessage read that stored body afterwards, so
 * they only reflect the failed call if they run before the next request, because Send clears it
 * first. Each call overwrites IsSuccess, Message and Status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mobile.Core.Services
{
    /// <summary>
    /// Client HTTP JSON (Newtonsoft) de l'API. Les échecs ne lèvent pas d'exception : l'état du
    /// dernier appel est dans IsSuccess, Message et Status, et le résultat vaut default(T).
    /// Serveur injoignable : 503 ; pas de réponse à temps : 404.
    /// </summary>
    public class RestServiceBase : IRestService
    {
        /// <summary>
        /// Adresse des routes "api/..." (rapports d'erreur) quand aucune adresse n'est donnée ;
        /// APPOINTMENTS_URL la remplace.
        /// </summary>
        private static readonly string DefaultBaseUrl = Environment.GetEnvironmentVariable("APPOINTMENTS_URL") ?? "https://appointments.example/";

        /// <summary>
        /// En-tête qui porte l'identifiant aléatoire de l'appareil.
        /// </summary>
        private const string RandomIdHeader = "X-Random-Id";

        /// <summary>
        /// One client is shared by every instance; headers go on each HttpRequestMessage, so
        /// instances with different tokens never touch the client's defaults.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly Uri _baseUri;
        /// <summary>
        /// Either provider may be null: a null token provider sends no Authorization header, and a
        /// null id provider sends no X-Random-Id header.
        /// </summary>
        private readonly Func<string> _identityTokenProvider;
        private readonly Func<int> _randomIdProvider;

        /// <summary>
        /// Corps de la dernière réponse en erreur.
        /// </summary>
        private string _errorContent;

        public RestServiceBase() : this(DefaultBaseUrl, null, null)
        {
        }

        /// <summary>
        /// Le jeton et l'identifiant de l'appareil sont lus à chaque requête.
        /// </summary>
        public RestServiceBase(string baseUrl, Func<string> identityTokenProvider, Func<int> randomIdProvider)
        {
            _baseUri = new Uri(baseUrl);
            _identityTokenProvider = identityTokenProvider;
            _randomIdProvider = randomIdProvider;
        }

        public bool IsSuccess { get; private set; }

        public string Message { get; private set; }

        public HttpStatusCode Status { get; private set; }

        public Task<T> Get<T>(string url, bool authenticated = true)
        {
            return Send<T>(HttpMethod.Get, url, null, authenticated);
        }

        public Task<T> PostJson<T>(string url, object model, bool authenticated = true)
        {
            return Send<T>(HttpMethod.Post, url, model, authenticated);
        }

        public Task<T> PutJson<T>(string url, object model, bool authenticated = true)
        {
            return Send<T>(HttpMethod.Put, url, model, authenticated);
        }

        public Task<T> Delete<T>(string url, bool authenticated = true)
        {
            return Send<T>(HttpMethod.Delete, url, null, authenticated);
        }

        public string GetErrorMessage()
        {
            // Materialized once because the list is both tested and joined.
            var messages = GetErrorMessages().ToList();
            // A stored body {"Message":"Invalid"} yields "Invalid"; with no readable body the
            // status text from Send is returned, such as "Erreur du serveur (500 Internal Server
            // Error).".
            return messages.Any() ? ConcatErrors(messages) : Message;
        }

        /// <summary>
        /// Lit le corps d'erreur {"Message": "...", "Messages": [{"Message": "...", "MessageType": n}]}
        /// (ou une simple chaîne JSON). Vide si le corps n'a pas cette forme.
        /// </summary>
        public IEnumerable<MessageModel> GetErrorMessages()
        {
            // Nothing is stored after a success, after a network failure or timeout, or when the
            // error body was empty.
            if (string.IsNullOrWhiteSpace(_errorContent))
                return [];

            JToken json;
            try
            {
                json = JToken.Parse(_errorContent);
            }
            catch (JsonReaderException)
            {
                // A body that is not JSON, such as an HTML error page, yields no messages, so
                // GetErrorMessage falls back to Message.
                return [];
            }

            string message = null;
            if (json.Type == JTokenType.String)
            {
                message = json.Value<string>();
            }
            else if (json is JObject error)
            {
                // Names match case-insensitively, and a non-empty "Messages" list takes precedence
                // over the single "Message".
                var messages = error.GetValue("Messages", StringComparison.OrdinalIgnoreCase)?.ToObject<List<MessageModel>>();
                if (messages?.Any() == true)
                    return messages;

                message = error.GetValue("Message", StringComparison.OrdinalIgnoreCase)?.Value<string>();
            }

            // A JSON array or number, or an empty "Message", also ends here with an empty result.
            return string.IsNullOrEmpty(message)
                ? []
                : [new MessageModel { Message = message, MessageType = MessageType.Error }];
        }

        /// <summary>
        /// Un message par ligne.
        /// </summary>
        public static string ConcatErrors(IEnumerable<MessageModel> messages)
        {
            // Null or empty texts are skipped: "A", "" and "B" give "A" and "B" on two lines.
            return string.Join(Environment.NewLine, messages.Select(x => x.Message).Where(x => !string.IsNullOrEmpty(x)));
        }

        private async Task<T> Send<T>(HttpMethod method, string url, object model, bool authenticated)
        {
            // Disposing the request also disposes its Content, including an HttpContent passed in
            // as model.
            using var request = new HttpRequestMessage(method, new Uri(_baseUri, url));
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Invariant culture keeps the header's number format independent of the device locale.
            if (_randomIdProvider != null)
                request.Headers.Add(RandomIdHeader, _randomIdProvider().ToString(CultureInfo.InvariantCulture));

            // The token is requested only for authenticated calls; a null or empty token sends the
            // request anonymously.
            var token = authenticated ? _identityTokenProvider?.Invoke() : null;
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            // Un contenu déjà construit (le multipart des envois de fichiers) part tel quel.
            if (model is HttpContent httpContent)
                request.Content = httpContent;
            else if (model != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");

            // Cleared before sending so that an earlier failure's body is never read as this
            // call's error.
            _errorContent = null;
            try
            {
                using var response = await HttpClient.SendAsync(request);
                // Read before the status check so both branches can use the body.
                var content = await response.Content.ReadAsStringAsync();

                IsSuccess = response.IsSuccessStatusCode;
                Status = response.StatusCode;

                if (!IsSuccess)
                {
                    _errorContent = content;
                    Message = $"Erreur du serveur ({(int)response.StatusCode} {response.ReasonPhrase}).";
                    // default(T) is null for reference types and zero or false for value types, so
                    // callers should check IsSuccess rather than the result.
                    return default;
                }

                Message = response.ReasonPhrase;
                // An empty body, such as a 204 reply, returns default(T) while IsSuccess stays
                // true.
                return string.IsNullOrWhiteSpace(content) ? default : JsonConvert.DeserializeObject<T>(content);
            }
            catch (HttpRequestException)
            {
                SetFailure(HttpStatusCode.ServiceUnavailable, "Le serveur est injoignable. Vérifiez votre connexion internet.");
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports its timeout, 100 seconds by default, as a
                // TaskCanceledException.
                SetFailure(HttpStatusCode.NotFound, "Le serveur n'a pas répondu à temps.");
            }

            return default;
        }

        /// <summary>
        /// _errorContent stays null after this, so GetErrorMessage returns the message set here.
        /// </summary>
        private void SetFailure(HttpStatusCode status, string message)
        {
            IsSuccess = false;
            Status = status;
            Message = message;
        }
    }
}
