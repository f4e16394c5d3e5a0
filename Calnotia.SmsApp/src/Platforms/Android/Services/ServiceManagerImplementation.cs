/*
 * Schedules BackgroundWorker through WorkManager as a unique periodic job plus a unique one-off
 * run. Both use the Keep policy, so repeated calls leave work already queued under the same name
 * untouched rather than resetting its schedule.
 */
using AndroidX.Work;
using Microsoft.Maui.ApplicationModel;
using LannoTix.Core.Interfaces;
using System;

namespace Calnotia.SmsApp.Platforms.Android.Services;

public class ServiceManagerImplementation : IServiceManager
{
    private const string PeriodicWorkName = "SmsBackgroundWork";
    private const string OneTimeWorkName = "SmsImmediateWork";

    public void StartBackgroundService()
    {
        // Asks for a run about every 60 minutes, allowed within the last 15 minutes of each
        // period; StartBackgroundService also requests one immediate run.
        var periodicWorkRequest = PeriodicWorkRequest.Builder
            .From<BackgroundWorker>(TimeSpan.FromMinutes(60), TimeSpan.FromMinutes(15))
            .Build();

        WorkManager.GetInstance(Platform.AppContext)
            .EnqueueUniquePeriodicWork(
                PeriodicWorkName,
                ExistingPeriodicWorkPolicy.Keep,
                periodicWorkRequest);

        ScheduleImmediateWork();
    }

    public void ScheduleImmediateWork()
    {
        var immediateWorkRequest = OneTimeWorkRequest.Builder
            .From<BackgroundWorker>()
            .Build();

        WorkManager.GetInstance(Platform.AppContext)
            .EnqueueUniqueWork(
                OneTimeWorkName,
                ExistingWorkPolicy.Keep,
                immediateWorkRequest);
    }

}
