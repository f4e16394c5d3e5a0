using Calnotia.Billing.Helpers;

namespace Calnotia.Billing.Models.Enums;

/// <summary>
/// Represents the origin of a prescription.
/// A : https://transactions.icsante.fr/57/il-sagit-dune-prestation-issue-de-quel-parcours-de-soins
/// </summary>
public enum OriginePrescription
{
    /// <summary>
    /// Code Objet Métier = MT
    /// Code Objet = 1
    /// Libellé = « Médecin traitant »
    /// </summary>
    [EnumDescription("Médecin traitant")]
    MedecinTraitant,

    /// <summary>
    /// Code Objet Métier = MC
    /// Code Objet = 2
    /// Libellé = « Médecin correspondant »
    /// </summary>
    [EnumDescription("Médecin correspondant")]
    MedecinCorrespondant,

    /// <summary>
    /// Code Objet Métier = Autre
    /// Code Objet = 3
    /// Libellé = « Autre médecin du parcours de soins »
    /// </summary>
    [EnumDescription("Autre médecin du parcours de soins")]
    AutreMedecinParcoursDeSoins,

    /// <summary>
    /// Code Objet Métier = NonRespect
    /// Code Objet = 4
    /// Libellé = « Hors parcours de soins »
    /// </summary>
    [EnumDescription("Hors parcours de soins")]
    HorsParcoursDeSoins,

    /// <summary>
    /// Code Objet Métier = RenouvellementAdapte
    /// Code Objet = 5
    /// Libellé = « Renouvellement adapté »
    /// </summary>
    [EnumDescription("Renouvellement adapté")]
    RenouvellementAdapte,

    /// <summary>
    /// Code Objet Métier = ReouvellementIdentique
    /// Code Objet = 6
    /// Libellé = « Renouvellement à l'identique de la prescription initiale »
    /// </summary>
    [EnumDescription("Renouvellement à l'identique de la prescription initiale")]
    ReouvellementIdentique
}
