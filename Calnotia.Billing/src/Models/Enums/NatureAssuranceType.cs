using Calnotia.Billing.Helpers;

namespace Calnotia.Billing.Models.Enums;

/// <summary>
/// Represents the type of nature identification used in billing.
/// </summary>
public enum NatureAssuranceType
{
    /// <summary>
    /// Code Objet Métier = Maladie
    /// Code Objet = 10
    /// Libellé = « Maladie »
    /// </summary>
    [EnumDescription("Maladie")]
    Maladie,

    /// <summary>
    /// Code Objet Métier = Maternite
    /// Code Objet = 20
    /// Libellé = « Maternité »
    /// </summary>
    [EnumDescription("Maternité")]
    Maternite,

    /// <summary>
    /// Code Objet Métier = AT
    /// Code Objet = 30
    /// Libellé = « Accident du Travail »
    /// </summary>
    [EnumDescription("Accident du Travail")]
    AT,

    /// <summary>
    /// Code Objet Métier = Prevention
    /// Code Objet = 40
    /// Libellé = « Prévention »
    /// </summary>
    [EnumDescription("Prévention")]
    Prevention,

    /// <summary>
    /// Code Objet Métier = SMG
    /// Code Objet = 50
    /// Libellé = « Soins Médicaux Gratuits »
    /// </summary>
    [EnumDescription("Soins Médicaux Gratuits")]
    SMG,

    /// <summary>
    /// Facture AMO ou AMC sans tiers payant, la nature que BillingHelper facture.
    /// </summary>
    [EnumDescription("AMO ou AMC sans tiers payant")]
    AmoOuAmcSansTiersPayant
}
