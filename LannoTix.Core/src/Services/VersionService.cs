/*
 * Fetches the latest application versions, stores them in the global settings together with
 * today's local date, saves the settings and returns the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Services;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.Services;

public class VersionService : RestServiceBase
{
    public async Task<IEnumerable<ApplicationVersion>> LastVersions()
    {
        var settings = GlobalSettings.Current;
        var versions = await MobileUnity.Resolve<IVersionWebService>().LastVersions();
        // Date drops the time of day, so the stored check date is local midnight of the day the
        // call ran.
        settings.LastVersionCheck = DateTime.Now.Date;
        settings.LastVersions = versions;
        GlobalSettings.Save();
        return versions;
    }
}
