/*
 * Declares ItemsUpdatedHandler, a parameterless void delegate, nested in a holder class.
 */
namespace LannoTix.Core.Models
{
    public class EventHandlers
    {
        public delegate void ItemsUpdatedHandler();
    }
}
