/*
 * Immutable description of a notification channel: its name, id, Android importance level and a
 * resource id. The constructor sets all four once, and resourceId is 0 when the caller leaves it
 * out.
 */
using AndroidApp = global::Android.App;
using AndroidOS = global::Android.OS;

namespace Calnotia.SmsApp.Platforms.Android.Models;

public class ChannelInfo
{
    public string Name { get; }
    public string Id { get; }
    public AndroidApp.NotificationImportance Importance { get; }
    public int ResourceId { get; }
    
    public ChannelInfo(string name, string id, AndroidApp.NotificationImportance importance, int resourceId = 0)
    {
        Name = name;
        Id = id;
        Importance = importance;
        ResourceId = resourceId;
    }
}
