using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Mobile.Core.Models.Api;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Client HTTP JSON de l'API. IsSuccess, Message et Status décrivent le dernier appel.
    /// Les URL sont relatives à l'adresse de base ; authenticated envoie le jeton d'identité.
    /// </summary>
    public interface IRestService
    {
        bool IsSuccess { get; }

        string Message { get; }

        /// <summary>
        /// ServiceUnavailable (503) quand le serveur n'a pas pu être joint, NotFound (404) quand il
        /// n'a pas répondu à temps.
        /// </summary>
        HttpStatusCode Status { get; }

        /// <summary>
        /// Texte lisible de l'erreur du dernier appel.
        /// </summary>
        string GetErrorMessage();

        /// <summary>
        /// Messages de la réponse d'erreur du dernier appel.
        /// </summary>
        IEnumerable<MessageModel> GetErrorMessages();

        Task<T> Get<T>(string url, bool authenticated = true);

        Task<T> PostJson<T>(string url, object model, bool authenticated = true);

        Task<T> PutJson<T>(string url, object model, bool authenticated = true);

        Task<T> Delete<T>(string url, bool authenticated = true);
    }
}
