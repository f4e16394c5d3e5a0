/*
 * Picks one of three values by the running platform. iOS, macOS, Mac Catalyst, tvOS and watchOS
 * get the ios value, Android gets the android value and WinUI gets the windows value. Any other
 * platform throws ArgumentOutOfRangeException.
 */
using System;
using Microsoft.Maui.Devices;

namespace LannoTix.Core.Extensions
{
    public class PlatformExtensions
    {
        public static T OnPlatform<T>(T ios, T android, T windows)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.macOS || DeviceInfo.Platform == DevicePlatform.MacCatalyst|| DeviceInfo.Platform == DevicePlatform.tvOS || DeviceInfo.Platform == DevicePlatform.watchOS)
                return ios;

            if (DeviceInfo.Platform == DevicePlatform.Android)
                return android;

            if (DeviceInfo.Platform == DevicePlatform.WinUI)
                return windows;

            throw new ArgumentOutOfRangeException("Platform not supported");
        }
    }
}
