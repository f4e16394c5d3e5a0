namespace LannoTix.Core.Models.Db;

/// <summary>
/// Auteur de la notification
/// </summary>
public enum NotificationAuthor
{
    /// <summary>
    /// Physician is 0, so an unset author reads as Physician.
    /// </summary>
    Physician,
    Patient,
    Server,
    Other,
}
