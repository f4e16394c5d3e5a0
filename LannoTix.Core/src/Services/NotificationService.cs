/*
 * Exposes a process-wide notification event whose subscribers are stored as target and method
 * pairs in Helpers.WeakEventManager.
 */
using System;
using System.Reflection;
using Mobile.Core.Helpers;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;

namespace LannoTix.Core.Services;

public static class NotificationService
{
    public delegate void NotificationEventHandler(string title, string message, System.Action action);

    private static readonly Helpers.WeakEventManager Manager = new Helpers.WeakEventManager();

    public static event NotificationEventHandler NotificationReceived
    {
        add => Manager.Add(value.Target, value.GetMethodInfo());
        remove => Manager.Remove(value.Target, value.GetMethodInfo());
    }

    static NotificationService()
    {
        MobileUnity.Resolve<IConnectivityService>().Current.ConnectivityChanged += (s, e) =>
        {
            Manager.HandleEvent(s, s, e);
        };
    }

    public static void RaiseNotificationReceived(string title, string message, System.Action action)
    {
        // A fresh object is passed as the sender, so handlers get no meaningful source; title,
        // message and action are forwarded unchanged.
        Manager.HandleEvent(new object(), title, message, action);
    }
}
