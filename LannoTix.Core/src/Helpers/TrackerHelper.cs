/*
 * Implements ITracker with a Send method that ignores its arguments and does nothing.
 */
using Mobile.Core.Interfaces;

namespace LannoTix.Core.Helpers
{
    public class TrackerHelper : ITracker
    {
        public void Send(string category, string action, string label = null, long val = 0)
        {
        }
    }
}
