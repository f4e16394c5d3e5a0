using Calnotia.Billing.Helpers;

namespace Calnotia.Billing.Models.Enums
{
    /// <summary>
    /// FL – IR - Indicateur de codage normal / complémentaire
    /// </summary>
    public enum RefinedCoding
    {
        /// <summary>
        /// 0
        /// Prestation codée « normalement »
        /// La prestation transmise dans cette transaction est à codage normal.
        /// </summary>
        No,
        
        /// <summary>
        /// 1
        /// Prestation à codage « complémentaire »
        /// La prestation transmise dans cette transaction est à codage complémentaire.
        /// Il convient de se référer à la colonne $X O I$ dans la nomenclature de la prestation
        /// </summary>
        Yes,
        
        /// <summary>
        /// 2
        /// Prestation codée « normalement », associée à un complément de codage
        /// La prestation transmise dans cette transaction est à codage normal et est associée à un complément de codage.
        /// Il convient de se référer à la colonne $X O I$ dans la nomenclature de la prestation.
        /// </summary>
        YesStar,
    }
}
