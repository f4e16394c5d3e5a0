namespace Calnotia.Billing.Models.Enums;

/// <summary>
/// ENUM – Moyen Vitale – Valeurs possibles de la donnée « Moyen Vitale »
/// </summary>
internal enum VitaleMedium
{
    /// <summary>
    /// Code Objet Métier = PAPPS
    /// Code Objet = 1
    /// Libellé = « Par Vitale card »
    /// Le patient a utilisé sa carte Vitale pour transmettre la FSE.
    /// </summary>
    VitaleCard,
    
    /// <summary>
    /// Code Objet Métier = ADRi
    /// Code Objet = 2
    /// Libellé = « Attestation de droits »
    /// Le patient a utilisé son attestation de droits pour transmettre la FSE.
    /// </summary>
    ADRi,
    
    /// <summary>
    /// Code Objet Métier = ApCV
    /// Code Objet = 3
    /// Libellé = « Attestation via carte Vitale »
    /// Le patient a utilisé sa carte Vitale aux adresses dédiées 1 pour transmettre la FSE.
    /// </summary>
    ApCV,
    
    /// <summary>
    /// Code Objet Métier = FeuilledesoinSanstélétransmission
    /// Code Objet = 5
    /// Libellé = « Attestation papier »
    /// Le patient a utilisé une feuille de l’attestation de droits papier pour transmettre la FSE.
    /// </summary>
    AttestationSheet,
    
    /// <summary>
    /// Code Objet Métier = ADRa
    /// Code Objet = 6
    /// Libellé = « Attestation non matérialisée »
    /// Le patient n’a pas utilisé de matérialisation de son attestation de droits pour transmettre la FSE.
    /// </summary>
    NoAttestation,
}
