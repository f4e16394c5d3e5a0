namespace Calnotia.Billing.Models.Enums;

/// <summary>
/// F - Prestation exceptionnelle aux tarifs natio.
/// N - Majoration nuit (de 20h à 08h)
/// U - Majoration jour de fermeture : dimanche ou jour férié
/// </summary>
public enum CodeComplementPrestation
{
    F,
    N,
    U
}
