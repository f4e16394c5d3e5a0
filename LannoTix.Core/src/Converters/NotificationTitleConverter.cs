/*
 * Maps a NotificationType to its title from Dictionaries.NotificationTypeToTitle, with
 * "Notification inconnue" as the default value.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using Mobile.Core.Extensions;

namespace LannoTix.Core.Converters;

public class NotificationTitleConverter : DictionaryConverters<NotificationType>
{
    public NotificationTitleConverter()
    {
        DisplayValues = Dictionaries.NotificationTypeToTitle;
        DefaultValue = "Notification inconnue";
    }
}
