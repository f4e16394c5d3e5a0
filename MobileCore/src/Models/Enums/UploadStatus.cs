namespace Mobile.Core.Models.Enums
{
    /// <summary>
    /// État d'un envoi de fichier. Stocké en base comme entier : ne pas changer les valeurs.
    /// </summary>
    public enum UploadStatus
    {
        None = 0,
        New = 1,
        SelectedLater = 2,
        PreparingUpload = 3,
        Uploading = 4,
        Uploaded = 5,
        UploadSuccess = 6,
        UploadError = 7,
        UploadCancel = 8,
        Processing = 9,
        Transmitted = 10,
        Cancelling = 11,
        Cancelled = 12,
        Error = 13,
        LaterSent = 14,
        InProgress = 15,
        Done = 16,
        Succeeded = 17,
        CompletedWithErrors = 18,
        CompletedWithWarning = 19,
        NoCompatibleDataFileFound = 20,
    }
}
