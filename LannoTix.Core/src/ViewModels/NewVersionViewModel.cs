/*
 * Holds the list of application versions to announce and a title that is singular or plural
 * depending on how many there are. The constructor fills the list from versions already stored in
 * global settings. Initialize first asks the settings whether a notice is due, then reuses those
 * stored versions or, when there are none, fetches them from the version service. Both paths go
 * through SetList, so the list and the title change together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;

namespace LannoTix.Core.ViewModels
{
    public class NewVersionViewModel : ViewModelBase
    {
        private IEnumerable<ApplicationVersion> _newVersions;
        public IEnumerable<ApplicationVersion> NewVersions
        {
            get => _newVersions;
            set => Set(value, RaisePropertyChanged, ref _newVersions);
        }
        private string _title;
        public string Title
        {
            get => _title;
            set => Set(value, RaisePropertyChanged, ref _title);
        }
        public NewVersionViewModel()
        {
            var settings = GlobalSettings.Current;
            if (settings.LastVersions?.Any() == true)
            {
                SetList(settings.LastVersions);
            }
        }
        public async Task<bool> Initialize()
        {
            // When the settings report that no notice is due, it returns false without touching
            // the list or the title.
            if (!GlobalSettings.Current.ShouldNotifyNewVersion(false))
            {
                return false;
            }
            var settings = GlobalSettings.Current;
            // Display known data
            if (settings.LastVersions?.Any() == true)
            {
                return SetList(settings.LastVersions);
            }
            // No data, request server
            var versions = await MobileUnity.Resolve<VersionService>().LastVersions();
            // A null reply and an empty reply both give false and leave the current list as it is.
            if (versions?.Any() != true)
            {
                // No data received
                return false;
            }
            return SetList(versions);
        }
        private bool SetList(IEnumerable<ApplicationVersion> versions)
        {
            NewVersions = versions;
            // Count enumerates the sequence that was just stored, and a null list counts as 0. For
            // example, one version gives the singular title, while zero or three give the plural
            // one.
            var count = NewVersions?.Count() ?? 0;
            Title = count == 1 ? "Nouvelle version" : "Nouvelles versions";
            return true;
        }
    }
}
