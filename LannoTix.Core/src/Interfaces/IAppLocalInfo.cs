/*
 * Read-only description of the running app and device: app type, version, device, user and domain
 * names, OS version, manufacturer and platform strings.
 */
using LannoTix.Core.Models.Api;

namespace LannoTix.Core.Interfaces;

public interface IAppLocalInfo
{
    AppType AppType { get; }
    string VersionName { get; }
    string DeviceInfo { get; }
    string DeviceUserName { get; }
    string DeviceDomainName { get; }
    string OsVersion { get; }
    string Manufacturer { get; }
    string Platform { get; }
}
