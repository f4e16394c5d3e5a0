using System.Collections.Generic;
using System.Xml.Serialization;

namespace LannoTix.Core.Models.Billing.FSVData.Enums;

/// <summary>
/// Bs03 : « deux » identifiants sont transmis dans la FSV : IdentificationNationalePorteurCarte (= Porteur de carte) et IdentifiantNational (= Exécutant ou facturant selon le type de prestation)
/// Les codes suivants ont été recopier depuis FSV_ADRI_9782411212009 Code List v1.10.pdf
/// 
/// Code Libelle
///   na Pas d'identifiant pour le porteur de carte
/// 	Porteur de carte = carte CPX
///   A PP connu (Exécutant) / Personne morale ou employé / Porteur de carte = carte CPX
///   B PP connu et porteur du même identifiant (Exécutant)
/// </summary>
internal enum TypeIdentificationPorteurCarte
{
    /// <summary>
    /// Pas d'identifiant pour le porteur de carte
    /// </summary>
    None,

    ///<summary>
    ///PP connu(Exécutant) / Personne morale ou employé / Porteur de carte = carte CPX
    /// </summary>
    A,

    /// <summary>
    /// PP connu et porteur du même identifiant (Exécutant)
    /// </summary>
    B,
}
