/*
 * Free-slot notification settings: switches for queue, alert and office, with separate delays for
 * queue and alert.
 */
namespace LannoTix.Core.Interfaces;

public interface INotifyFreeSlot{
    bool NotifyQueue { get; }
    bool NotifyAlert { get; }
    NotificationDelay QueueDelay { get;}
    NotificationDelay AlertDelay { get; }
    bool NotifyOffice { get; }
}
