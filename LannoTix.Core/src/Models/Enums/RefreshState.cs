namespace LannoTix.Core.Models.Enums
{
    /// <summary>
    /// Waiting is 0, so a new state starts as pending rather than in progress.
    /// </summary>
    public enum RefreshState
    {
        Waiting,  // Status pending. The list will be refreshed after delayed time
        InProgress,  // Status in progress. The list is refreshing
        Success, // Staus success. The list was refreshed succesfully
        Error, // Staus error. An error occurs while refreshing the list
    }
}
