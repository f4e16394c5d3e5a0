using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LannoTix.Core.Models.Billing.FSVData.Enums;

/// <summary>
/// Bs03 : « un » identifiant est transmis dans la FSV : IdentificationNationaleStructure de type « declarationIdentifiantStructureType »
/// Les codes suivants ont été recopier depuis FSV_ADRI_9782411212009 Code List v1.10.pdf
/// 
/// Code Description
/// A    Identifiant national établissement doté de la capacité juridique
/// B    Office non doté de la capacité juridique
/// C    Office non doté de la capacité juridique
/// D    Identifiant national employé
/// E    Identifiant national employé
/// F    Identifiant national employé
/// K    Office non doté de la capacité juridique
/// </summary>
internal enum TypeIdentificationStructure
{
    /// <summary>
    /// Identifiant national établissement doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « Identification Nationale Structure » : ADELI (Au format ADELI)
    /// </summary>
    CabinetADELI,

    /// <summary>
    /// Office non doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « Identification Nationale Structure » : FINESS + employeeId 
    /// (Début de la valeur SIRET = 9 caractères, fin de la valeur  = identifiant naional employé 9 caractères)
    /// </summary>
    FINESS,

    /// <summary>
    /// Office non doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « Identification Nationale Structure » : FINESS + employeeId 
    /// (Début de la valeur SIREN = 9 caractères, fin de la valeur  = identifiant naional employé 9 caractères)
    /// </summary>
    SIREN,

    /// <summary>
    /// Office non doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « Identification Nationale Structure » : FINESS + employeeId 
    /// (Début de la valeur SIRET = 14 caractères 9 caractères, fin de la valeur  = identifiant naional employé 9 caractères)
    /// </summary>
    SIRET,

    /// <summary>
    /// Office non doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « Identification Nationale PP » : RPPS + ADELI
    /// (Début de la valeur RPPS du Cabinet = 9 caractères, fin de la valeur Adeli = identifiant ADELI du Cabinet 9 caractères)
    /// </summary>
    CabinetRPPS,
}
