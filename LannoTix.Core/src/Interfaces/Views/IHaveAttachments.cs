using Microsoft.Maui.Storage;
using LannoTix.Core.Models.Local;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.Views
{
    /// <summary>
    /// Associé à une view - définit qu'il peut y avoir des attachements
    /// </summary>
    public interface IHaveAttachments
    {
        /// <summary>
        /// Ajoute un attachement provenant de la galerie ou de l'apppareil photo
        /// </summary>
        /// <param name="mediaFile"></param>
        /// <returns></returns>
        Task AddAttachment(FileResult mediaFile);

        /// <summary>
        /// Ajoute une pièce jointe provenant d'un dossier téléchargé
        /// </summary>
        /// <param name="mediaFile"></param>
        void AddAttachment(FileData mediaFile);
    }
}
