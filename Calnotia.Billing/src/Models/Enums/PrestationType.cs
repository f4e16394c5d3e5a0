using Calnotia.Billing.Helpers;

namespace Calnotia.Billing.Models.Enums
{
    /// <summary>
    /// Represents the type of a billing prestation.
    /// </summary>
    public enum PrestationType
    {
        /// <summary>
        /// Actes réalisés par un professionnel de santé ayant un exercice libéral et conventionné
        /// Ces actes bénéficient d’une prise en charge par l’Assurance Maladie obligatoire
        /// Possibilité de dépassement dans certains cas
        /// </summary>
        Primary,

        /// <summary>
        /// Actes réalisés par un professionnel de santé ayant un exercice libéral, conventionné en secteur 2
        /// Prise en charge partielle par l’Assurance Maladie obligatoire
        /// Possibilité de dépassement dans certains cas
        /// </summary>
        Secondary
    }
}
