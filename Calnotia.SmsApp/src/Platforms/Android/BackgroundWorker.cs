/*
 * Runs one SMS reminder pass as WorkManager work, beside the AlarmManager path in
 * BackgroundService. The Result returned to WorkManager comes straight from
 * SyncService.RunBackgroundTask.
 */
using System;
using Android.Content;
using AndroidX.Work;
using JetBrains.Annotations;
using Calnotia.SmsApp.Platforms.Android.Helpers;
using Calnotia.SmsApp.Platforms.Android.Services;

namespace Calnotia.SmsApp.Platforms.Android;

/// <summary>
/// Rappel SMS via WorkManager.
/// </summary>
public class BackgroundWorker : Worker
{
    /// <summary>
    /// Used by the .NET Android runtime to wrap an existing Java instance.
    /// </summary>
    public BackgroundWorker(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
        : base(javaReference, transfer)
    { }

    public BackgroundWorker([NotNull] Context context, [NotNull] WorkerParameters workerParams)
        : base(context, workerParams)
    { }

    public override ListenableWorker.Result DoWork()
    {
        DebugHelper.NotifyBackgroundLaunch("BackgroundWorker (WorkManager)");
        return SyncService.RunBackgroundTask("Worker");
    }
}
