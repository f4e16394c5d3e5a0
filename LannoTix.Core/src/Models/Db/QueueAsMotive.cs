namespace LannoTix.Core.Models.Db;

/// <summary>
/// QueueAsMotive
/// 
/// 
/// </summary>
public enum QueueAsMotive
{
    /// <summary>
    /// Pas inscrit comme motif
    /// </summary>
    No,
    /// <summary>
    /// Les nouveaux et les anciens
    /// </summary>
    Yes,
    /// <summary>
    /// Uniquement les nouveaux
    /// </summary>
    OnlyNewPatients,
}
