// Stand-in for AsyncAwaitBestPractices' SafeFireAndForget (package AsyncAwaitBestPractices, not served here).
// Lets the task run without awaiting it; with no exception handler given, a fault is rethrown like any async void fault.
using System.Threading.Tasks;

namespace AsyncAwaitBestPractices
{
    public static class SafeFireAndForgetExtensions
    {
        public static async void SafeFireAndForget(this Task task)
        {
            await task.ConfigureAwait(false);
        }
    }
}
