/*
 * Re-exposes the connectivity service's ConnectivityChanged event as a static event whose handlers
 * are kept as target and method pairs in Helpers.WeakEventManager. The static constructor forwards
 * each change to them with the original sender and arguments.
 */
using System;
using System.Reflection;
using Microsoft.Maui.Networking;
using Mobile.Core.Helpers;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Services;

public static class WeakConnectivityService
{
    private static readonly Helpers.WeakEventManager Manager = new Helpers.WeakEventManager();

    public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
    {
        // value.Target is null when the handler is a static method.
        add => Manager.Add(value.Target, value.GetMethodInfo());
        remove => Manager.Remove(value.Target, value.GetMethodInfo());
    }

    static WeakConnectivityService()
    {
        MobileUnity.Resolve<LannoTix.Core.Interfaces.IConnectivityService>().Current.ConnectivityChanged += (s, e) =>
        {
            Manager.HandleEvent(s, s, e);
        };
    }
}
