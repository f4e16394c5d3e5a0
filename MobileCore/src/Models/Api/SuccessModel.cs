using System.Collections.Generic;

namespace Mobile.Core.Models.Api
{
    /// <summary>
    /// Réponse de l'API : réussite, messages et objet renvoyé.
    /// </summary>
    public class SuccessModel<T> : IHaveMessages
    {
        public bool IsSuccess { get; set; }

        public IEnumerable<MessageModel> Messages { get; set; }

        public T Model { get; set; }
    }
}
