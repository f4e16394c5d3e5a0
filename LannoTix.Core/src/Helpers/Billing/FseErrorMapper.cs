/*
 * Turns numeric FSE return codes into FseError objects that carry a category and a French message,
 * using one static lookup table. Messaging problems fall under "message", structure, T000, T999
 * and LOT block problems under "fichier_aller", and the detected-virus code under "virus". A code
 * missing from the table still produces an FseError, with the category "inconnu" and a generic
 * message, so FromCode never returns null. The table is built once when the type is first used and
 * is only read afterwards.
 */
using System;
using System.Collections.Generic;
using LannoTix.Core.Models.Billing.FSE;

namespace LannoTix.Core.Helpers.Billing;
/// <summary>
/// Has no instance state, and its only public member is static, so callers use FromCode directly
/// without creating an instance.
/// </summary>
internal class FseErrorMapper
{
    /// <summary>
    /// Maps each code to a (categorie, message) tuple. The collection initializer calls Add, so
    /// adding a code that is already present would throw while the type initializes, and every
    /// later use of the class would then fail. The 2010 message contains an embedded carriage
    /// return and line feed, which are passed on as is.
    /// </summary>
    private static readonly Dictionary<int, (string categorie, string message)> _errors = new()
    {
        // Problème de messagerie
        { 1010, ("message", "Le fichier pièce jointe n’existe pas") },
        { 1020, ("message", "Pas de pièce jointe") },
        { 1030, ("message", "Plus d’une pièce jointe") },
        { 1031, ("message", "Mauvais format de compression pour la pièce jointe") },
        { 1040, ("message", "Content-Type différent de « APPLICATION/EDIconsent »") },
        { 1041, ("message", "Mime version invalide") },
        { 1045, ("message", "Content-Transfer-Encoding invalide") },
        { 1050, ("message", "Content-Description inconnu ou non autorisé") },
        { 1060, ("message", "Sujet non conforme") },
        { 1061, ("message", "1er sous-champ du sujet inconnu ou non autorisé") },
        { 1062, ("message", "2ème sous-champ du sujet absent ou de longueur différente de 14 caractères") },
        { 1063, ("message", "3ème sous-champ du sujet absent ou de longueur différente de 19 caractères") },
        { 1064, ("message", "Date et heure de compostage non valides") },
        { 1065, ("message", "4ème sous-champ du sujet absent ou de longueur différente de 5 caractères") },
        { 1066, ("message", "4ème sous-champ du sujet non numérique") },
        { 1070, ("message", "Sujet identique (message déjà transmis)") },
        { 9999, ("message", "Autre erreur") },

        // Problème de structure de message
        { 2010, ("fichier_aller", "Incohérence du marquage des flux (discordance entre le marquage des différents éléments du\r\nmessage (en-tête SMTP, lot et FSE))") },
        { 2020, ("fichier_aller", "Marquage des flux incorrect (marquage cohérent mais utilisant une valeur non prévue)") },
        { 2030, ("fichier_aller", "Erreur de séquencement dans les types B2") },

        // Tous les enregistrements (hors T002 à T011)

        // Erreurs sur le type T000
        { 2110, ("fichier_aller", "T000 : type émetteur différent de TP, TE, SI ou CP") },
        { 2111, ("fichier_aller", "T000 : numéro d’émetteur non numérique") },
        { 2112, ("fichier_aller", "T000 : numéro d’émetteur différent du champ exercice") },
        { 2113, ("fichier_aller", "T000 : type + numéro de destinataire inconnu") },
        { 2114, ("fichier_aller", "T000 : application différente de TR") },
        { 2115, ("fichier_aller", "T000 : identification du fichier non renseignée") },
        { 2116, ("fichier_aller", "T000 : date de création du fichier pas au format date") },
        { 2117, ("fichier_aller", "T000 : norme différente de IF,MK,OO,OY,PE,TA,LB,PH,FR,ER,CP,CS ou CT") },
        { 2118, ("fichier_aller", "T000 : version norme différente de B2") },
        { 2119, ("fichier_aller", "T000 : compactage différent de 0 ou espace") },
        { 2120, ("fichier_aller", "T000 : cryptage différent de 0 ou 1 ou espace") },
        { 2121, ("fichier_aller", "T000 : champ longueur différent de 128") },
        { 2122, ("fichier_aller", "T000 : numéro de destinataire non numérique") },
        { 2123, ("fichier_aller", "T000 : Zone Mise en Oeuvre Sécurité différent de 3 espaces") },

        // Erreur sur le type T999
        { 2210, ("fichier_aller", "T999: type émetteur différent du type 000") },
        { 2211, ("fichier_aller", "T999: numéro émetteur différent du type 000") },
        { 2212, ("fichier_aller", "T999: type destinataire différent du type 000") },
        { 2213, ("fichier_aller", "T999: numéro destinataire différent du type 000") },
        { 2214, ("fichier_aller", "T999: application différente de celle du type 000") },
        { 2215, ("fichier_aller", "T999: identification du fichier différente de celle du type 000") },
        { 2216, ("fichier_aller", "T999: nombre d’enregistrements incorrect") },
        { 2217, ("fichier_aller", "T999: nombre de lots incorrect") },
        { 2218, ("fichier_aller", "T999: nombre d’enregistrement non numérique") },
        { 2219, ("fichier_aller", "T999: nombre de lots non numérique") },

        // Erreur sur le nombre de FSE.
        { 2300, ("fichier_aller", "Nombre de FSE incorrect par rapport au sujet du message SMTP") },

        // Bloc LOT(01)

        // Message pour les erreurs sur le bloc LOT(01).
        { 3003, ("fichier_aller", "LOT numéro de lot non numérique") },
        { 3004, ("fichier_aller", "Date de création du lot non conforme") },
        { 3005, ("fichier_aller", "Top certification différent de S, C ou blanc") },
        { 3006, ("fichier_aller", "Numéro lot type 1, différent du numéro lot type 6 pour un lot sécurisé") },

        // Virus
        { 1500, ("virus", "Virus détecté dans le message") },
    };

    /// <summary>
    /// Does a single TryGetValue lookup and builds a new FseError on each call. For example, 2118
    /// gives category "fichier_aller" with the message "T000 : version norme différente de B2". A
    /// code absent from the table, such as 1234, keeps its number but gets the category "inconnu".
    /// </summary>
    public static FseError FromCode(int code)
    {
        if (_errors.TryGetValue(code, out var info))
            return new FseError { Code = code, Categorie = info.categorie, Message = info.message };

        return new FseError { Code = code, Categorie = "inconnu", Message = "Code erreur SSV non référencé" };
    }
}
