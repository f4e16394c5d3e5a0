/*
 * Broadcasts download progress as a static event whose subscriptions are kept in one shared
 * manager as target and method pairs.
 */
using System.Reflection;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.Helpers
{
    public static class DownloadProgressNotifier
    {
        public static event DownloadProgressHandler DownloadProgressEvent
        {
            add => Manager.Add(value.Target, value.GetMethodInfo());
            remove => Manager.Remove(value.Target, value.GetMethodInfo());
        }

        /// <summary>
        /// Sender is null; id and info are passed in handler parameter order.
        /// </summary>
        public static void RaiseDownloadProgressEvent(int id, DownloadInfo info) =>
            Manager.HandleEvent(null,
                [id, info]
        );

        static readonly WeakEventManager Manager = new();

        public delegate void DownloadProgressHandler(int id, DownloadInfo info);
    }
}
