// Stands in for Android's activity manager: it delivers intents to the app's broadcast receivers
// and services on the main thread, finding them as Android does from the manifest's intent filters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace AndroidStandIn
{
    public static class Delivery
    {
        private static int _startId;

        /// <summary>
        /// Delivers a broadcast to its receiver (the intent's component) or to every receiver whose
        /// intent filter names its action. The task ends when each receiver is done: when OnReceive
        /// returns, or, after GoAsync, when the receiver calls Finish.
        /// </summary>
        public static Task Broadcast(Intent intent, int resultCode = 0)
        {
            // Android delivers only to the receivers the app's manifest declares ([BroadcastReceiver]).
            var types = (intent.ComponentType != null
                ? new[] { intent.ComponentType }
                : Phone.ComponentsFor(intent.Action, typeof(BroadcastReceiver)).ToArray())
                .Where(t => t.IsDefined(typeof(BroadcastReceiverAttribute), false)).ToArray();
            var done = new List<Task>();
            foreach (var type in types)
            {
                var finished = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                done.Add(finished.Task);
                Phone.MainLoop.Post(() =>
                {
                    var receiver = (BroadcastReceiver)Phone.Create(type);
                    receiver.ResultCode = (Result)resultCode;
                    try
                    {
                        receiver.OnReceive(Phone.AppContext, intent);
                    }
                    catch (Exception e)
                    {
                        finished.TrySetException(e);
                        throw;
                    }
                    if (receiver.Pending == null)
                        finished.TrySetResult();
                    else
                        receiver.Pending.Finished = finished;
                });
            }
            return Task.WhenAll(done);
        }

        /// <summary>Starts the intent's service (its component, or the one whose intent filter names the action).</summary>
        public static Task StartService(Intent intent)
        {
            var type = intent.ComponentType ?? Phone.ComponentsFor(intent.Action, typeof(Service)).FirstOrDefault()
                ?? throw new InvalidOperationException($"No service of the app handles {intent.Action}.");
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Phone.MainLoop.Post(() =>
            {
                try
                {
                    var service = (Service)Phone.Create(type);
                    service.OnCreate();
                    service.OnStartCommand(intent, 0, Interlocked.Increment(ref _startId));
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                    throw;
                }
            });
            return done.Task;
        }
    }
}
