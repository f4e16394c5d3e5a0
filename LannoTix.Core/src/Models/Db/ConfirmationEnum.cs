namespace LannoTix.Core.Models.Db;

/// <summary>
/// Gestion des niveaux de confirmation pour les rdv en ligne
/// </summary>
public enum ConfirmationEnum
{
    /// <summary>
    /// PatientLevel is 0, so it is the level used when none is set.
    /// </summary>
    PatientLevel,
    Yes,
    No,
    ActivePatients
}
