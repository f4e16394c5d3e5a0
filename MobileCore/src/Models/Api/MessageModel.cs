namespace Mobile.Core.Models.Api
{
    /// <summary>
    /// Un message renvoyé par l'API.
    /// </summary>
    public class MessageModel
    {
        public string Message { get; set; }

        public MessageType MessageType { get; set; }
    }
}
