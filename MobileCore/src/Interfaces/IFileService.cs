using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Fichiers privés de l'application. Les noms de fichiers sont relatifs au dossier des
    /// documents de l'application.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// Chemin complet d'un fichier du dossier des documents.
        /// </summary>
        string GetFilePath(string filename);

        /// <summary>
        /// Chemin complet d'un fichier d'un sous-dossier des documents (le sous-dossier est créé).
        /// </summary>
        string GetFilePath(string folder, string filename);

        /// <summary>
        /// Fichiers d'un sous-dossier des documents (null ou vide : le dossier des documents).
        /// </summary>
        IEnumerable<string> GetFiles(string path);

        /// <summary>
        /// Fichiers du dossier des documents.
        /// </summary>
        string[] GetFiles() => GetFiles(null).ToArray();

        void Move(string from, string to);

        long GetFileSize(string path);

        void WriteOrCreate(string filename, string content);

        /// <summary>
        /// Null si le fichier n'existe pas.
        /// </summary>
        string ReadFileContent(string filename);

        Task<string> ReadFileContentAsync(string fileName);

        bool FileExists(string filename);

        void Delete(string fileName);

        string CypherString(string value);

        string DecypherString(string value);

        /// <summary>
        /// Ouvre le fichier dans une application externe.
        /// </summary>
        void PreviewFile(string fileName, string path);

        Task<Stream> OpenAsync(FileAccess fileAccess, string fullPath, CancellationToken cancellationToken);
    }
}
