using System.Collections.Generic;
using System.Xml.Serialization;

namespace LannoTix.Core.Models.Billing.FSVData.Enums;

/// <summary>
/// Bs03 : « un » identifiant est transmis dans la FSV : IdentificationNationaleStructure de type « declarationIdentifiantStructureType »
/// Les codes suivants ont été recopier depuis FSV_ADRI_9782411212009 Code List v1.10.pdf
/// 
/// Code	Libelle	Format de la valeur acceptable dans le champ «  
///                     IdentificationNationalePP  
///                     »	Valeur contrôlée	Format contrôle
///A	Identifiant national établissement doté de la capacité juridique	ADELI	Au format ADELI	Va
///B	Office non doté de la capacité juridique	SIRET + ADELI	Début de la valeur SIRET = SIRET 9 caractères, Fin de la valeur Adeli= identifiant ADELI du Cabinet 9 caractères	V
///C	Office non doté de la capacité juridique	Identifiant Drass + ADELI	Début de la valeur Identifiant DRASS = FINESS établissement de santé 9 caractères, fin de la valeur Adeli = Identifiant ADELI du Cabinet 9 caractères	V
///D	Identifiant national employé	FINESS + IDEL	Début de la valeur SIRET = 9 caractères, fin de la valeur  = identifiant naional IDEL de l’employé 9 caractères	V
///E	Identifiant national employé	SIREN + IDEL	Début de la valeur SIRET = 9 caractères, fin de la valeur IDEL = identifiant naional IDEL de l’employé 9 caractères	V
///F	Identifiant national employé	SIRET + IDEL	Début de la valeur SIRET = 14 caractères, fin de la valeur IDEL = identifiant naional IDEL de l’employé 9 caractères	V
///H	Office non doté de la capacité juridique	RPPS + ADELI	Début de la valeur RPPS du Cabinet = 9 caractères, fin de la valeur Adeli = identifiant ADELI du Cabinet 9 caractères	V
///J (initialement K)	Identifiant national établissement doté de la capacité juridique	RPPS	Numéro RPPS de l’établissement : 9 caractères	V
///K (initialement L)	Identifiant national établissement doté de la capacité juridique	IDE	Numéro IDE du professionnel de santé : 9 caractères	V
///M (initialement I)	Sous certaines conditions, identifiant national établissement doté de la capacité juridique transmis au format ADELI + RPPS	Format hybride Identifiant Adeli + RPPS	0 + ADELI + 0 + RPPS	V
/// </summary>
internal enum TypeIdentificationNationale
{
    /// <summary>
    /// Identifiant national établissement doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « Identification Nationale PP » : ADELI (Au format ADELI)
    /// </summary>
    Adeli,

    /// <summary>
    /// Office non doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « Identification Nationale PP » : SIRET + ADELI ( Début de la valeur SIRET = SIRET 9 caractères, Fin de la valeur Adeli = identifiant ADELI du Cabinet 9 caractères)
    /// </summary>
    OfficeAdeli,

    /// <summary>
    /// Office non doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « Identification Nationale PP » : Identifiant Drass + ADELI (Début de la valeur Identifiant DRASS = FINESS établissement de santé 9 caractères, fin de la valeur Adeli = identifiant ADELI du Cabinet 9 caractères)
    /// </summary>
    Drass,

    /// <summary>
    /// Identifiant national employé
    /// Format de la valeur acceptable dans le champ « Identification Nationale PP » : FINESS + IDEL (Début de la valeur SIRET = 9 caractères, fin de la valeur = identifiant naional IDEL de l'employé 9 caractères)
    /// </summary>
    FinessAndEmployeeId,

    /// <summary>
    /// Identifiant national employé
    /// Format de la valeur acceptable dans le champ « 
    ///     Identification Nationale PP 
    ///     » : SIREN + IDEL (Début de la valeur SIRET = 9 caractères, fin de la valeur IDEL = identifiant naional IDEL de l'employé 9 caractères)
    /// </summary>
    SirenAndEmployeeId,

    /// <summary>
    /// Identifiant national employé
    /// Format de la valeur acceptable dans le champ « 
    ///     Identification Nationale PP 
    ///     » : SIRET + IDEL (Début de la valeur SIRET = 14 caractères, fin de la valeur IDEL = identifiant naional IDEL de l'employé 9 caractères)
    /// </summary>
    SiretAndEmployeeId,

    /// <summary>
    /// Office non doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « 
    ///     Identification Nationale PP 
    ///     » : RPPS + ADELI (Début de la valeur RPPS du Cabinet = 9 caractères, fin de la valeur Adeli = identifiant ADELI du Cabinet 9 caractères)
    /// </summary>
    OfficeRpps,

    /// <summary>
    /// Identifiant national établissement doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « 
    ///     Identification Nationale PP 
    ///     » : RPPS (Numéro RPPS de l'établissement : 9 caractères)
    /// </summary>
    Rpps = 8,

    /// <summary>
    /// Identifiant national établissement doté de la capacité juridique
    /// Format de la valeur acceptable dans le champ « 
    ///     Identification Nationale PP 
    ///     » : IDE (Numéro IDE du professionnel de santé : 9 caractères)
    /// </summary>
    DoctorStudent,
}
