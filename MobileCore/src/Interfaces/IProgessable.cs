using System.Threading;
using Mobile.Core.Models.Enums;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Un fichier en cours d'envoi qui suit son avancement.
    /// </summary>
    public interface IProgessable
    {
        /// <summary>
        /// Chemin complet du fichier à envoyer.
        /// </summary>
        string LocalPath { get; }

        CancellationToken CancellationToken { get; }

        /// <summary>
        /// Avancement de 0 à 100.
        /// </summary>
        void SetProgress(int progress);

        void SetDownloadState(UploadStatus state);
    }
}
