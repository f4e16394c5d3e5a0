namespace Mobile.Core.Models.Api
{
    /// <summary>
    /// Type d'un message, par gravité croissante (le plus grave l'emporte).
    /// Les synonymes partagent la valeur du type qu'ils désignent ; Validation partage celle de None,
    /// que MessageBox reçoit à chaque effacement du message (Reset, fin de vie d'un message court).
    /// </summary>
    public enum MessageType
    {
        None = 0,
        Info = 1,
        Information = Info,
        Notif = Info,
        VeryShortInformation = 2,
        Success = 3,
        Validation = None,
        WorkInProgress = 5,
        Downloading = 6,
        PushNotification = 7,
        Warning = 8,
        NoInternet = Warning,
        NotConnected = Warning,
        Error = 9,
        Danger = Error,
        Fail = Error,
    }
}
