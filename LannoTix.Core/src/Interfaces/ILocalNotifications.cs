namespace LannoTix.Core.Interfaces;

public interface ILocalNotifications
{
    /// <summary>
    /// Shows a local notification on the device; a notification shown again with the same id replaces it.
    /// </summary>
    void Show(string title, string description, int id = 0);

    void Cancel(int id);
}
