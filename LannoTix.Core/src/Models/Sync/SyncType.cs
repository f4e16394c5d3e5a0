namespace LannoTix.Core.Models.Sync
{
    /// <summary>
    /// Data is 0, and Start is 3, the last member.
    /// </summary>
    public enum SyncType
    {
        Data,
        Sms,
        // Action from Background app service only
        BackgroundData,
        Start, // Used to start background app service
    }
}
