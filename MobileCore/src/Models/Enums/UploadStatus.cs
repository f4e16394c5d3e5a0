namespace Mobile.Core.Models.Enums
{
    /// <summary>
    /// État d'un envoi de fichier. Stocké en base comme entier : ne pas changer les valeurs.
    /// Les noms de l'envoi des documents (UploadService, la page d'ajout, ProgressableStreamContent)
    /// partagent les valeurs de ceux que la page des envois affiche (UploadStatusConverter).
    /// </summary>
    public enum UploadStatus
    {
        None = 0,
        New = 1,
        SelectedLater = LaterSent,
        PreparingUpload = None,
        Uploading = 4,
        Uploaded = Transmitted,
        UploadSuccess = Transmitted,
        UploadError = Error,
        UploadCancel = Cancelled,
        Processing = 9,
        Transmitted = 10,
        Cancelling = 11,
        Cancelled = 12,
        Error = 13,
        LaterSent = 14,
        InProgress = 15,
        Done = 16,
        Succeeded = Transmitted,
        CompletedWithErrors = 18,
        CompletedWithWarning = 19,
        NoCompatibleDataFileFound = 20,
    }
}
