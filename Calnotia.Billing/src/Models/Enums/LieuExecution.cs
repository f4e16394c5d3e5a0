using Calnotia.Billing.Helpers;

namespace Calnotia.Billing.Models.Enums;

/// <summary>
/// Enum pour les lieu d'execution d'une prestation.
/// R : <see href="https://transactions.icsante.fr/86/donnees-liees-a-la-prestation"/>
/// </summary>
public enum LieuExecution
{
    /// <summary>
    /// Code Objet Métier = CabinetMedical
    /// Code Objet = 1
    /// Libellé = « Au cabinet »
    /// </summary>
    [EnumDescription("Au cabinet")]
    Cabinet,

    /// <summary>
    /// Code Objet Métier = DomicileDoPatient
    /// Code Objet = 2
    /// Libellé = « Au domicile du patient »
    /// </summary>
    [EnumDescription("Au domicile du patient")]
    DomicilePatient,

    /// <summary>
    /// Code Objet Métier = Etablissement
    /// Code Objet = 3
    /// Libellé = « Établissement »
    /// </summary>
    [EnumDescription("Établissement")]
    Etablissement
}
