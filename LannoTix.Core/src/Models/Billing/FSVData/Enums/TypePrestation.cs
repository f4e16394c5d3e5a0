using System.Collections.Generic;
using System.Xml.Serialization;

namespace LannoTix.Core.Models.Billing.FSVData.Enums;

/// <summary>
/// Les codes suivants ont été recopier depuis FSV_ADRI_9782411212009 Code List v1.10.pdf
/// 
///                                                    PrestationHonorairesBase	EtRepartitionExonerationTM	SansActe
///    Code	Libelle					        v4.0	'+' v1.2
///    A	Acte seul					          oui	    
///    D	Dépassement					          oui	    
///    E	Patient externe (hors établissement)			            oui    
///    L	Honoraires de location				    oui	    
///    P	Facture ne comportant pas d'acte PS en AMO (à compléter par un code L)	oui  oui	oui
///    R	Honoraires de responsabilité médicale				    oui	
///    S	Frais de transport pris en charge à 100%				        oui	
///    V	Vente de produits médicaux remboursables par l'Assurance Maladie	oui	    
///    W	Prélèvements non traités				                            oui
///    _	En l'absence de l'information: d'où provient la feuille de soins?			oui	
/// </summary>
internal enum TypePrestation
{
    /// <summary>
    /// PrestationHonorairesBase
    /// v4.0
    /// </summary>
    A, // Acte seul

    /// <summary>
    /// PrestationHonorairesBase
    /// v4.0
    /// </summary>
    E, //  Patient externe (hors établissement)
    
    /// <summary>
    /// PrestationHonorairesBase
    /// v4.0
    /// </summary>
    L, // Honoraires de location

    /// <summary>
    /// PrestationHonorairesBase et EtRepartitionExonerationTM et SansActe
    /// v4.0
    /// v1.2 '+'
    /// </summary>
    P, // Facture ne comportant pas d'acte PS en AMO (à compléter par un code L)

    /// <summary>
    /// PrestationHonorairesBase
    /// v4.0
    /// </summary>
    R, // Honoraires de responsabilité médicale

    /// <summary>
    /// PrestationHonorairesBase et EtRepartitionExonerationTM
    /// v4.0
    /// </summary>
    S, // Frais de transport pris en charge à 100%

    /// <summary>
    /// PrestationHonorairesBase
    /// v4.0
    /// </summary>
    V, // Vente de produits médicaux remboursables par l'Assurance Maladie

}
