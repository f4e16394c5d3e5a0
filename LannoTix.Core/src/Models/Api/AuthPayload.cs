/*
 * Builds the authentication payload from the local application info: app type, version, device
 * info, user name and domain name, each under a one-letter Json.NET key. The constructor that
 * reads IAppLocalInfo may also prefix the user name with the domain.
 */
using System.Linq;
using LannoTix.Core.Interfaces;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class AuthPayload
    {
        public AuthPayload()
        {
        }

        public AuthPayload(IAppLocalInfo appLocalInfo)
        {
            AppType = appLocalInfo.AppType;
            Version = appLocalInfo.VersionName;
            DeviceInfo = appLocalInfo.DeviceInfo;
            UserName = appLocalInfo.DeviceUserName;
            DomainName = appLocalInfo.DeviceDomainName;

            if (!string.IsNullOrEmpty(DomainName) && !string.IsNullOrEmpty(UserName) && !UserName.Contains(DomainName) && !DeviceInfo.Contains(DomainName))
            {
                UserName = $"{DomainName}/{UserName}";
            }
        }

        [JsonProperty(PropertyName = "a")]
        public AppType AppType { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Version { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string DeviceInfo { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string UserName { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string DomainName { get; set; }
    }
}
