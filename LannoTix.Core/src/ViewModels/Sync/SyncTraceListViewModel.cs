/*
 * Shows the sync traces stored in GlobalSettings, newest first, and can clear them. The
 * constructor computes each trace's duration before sorting, and Clean stores and saves an empty
 * list before rebinding Traces to it.
 */
using Mobile.Core.Models;
using Mobile.Core.Services;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Sync;

namespace LannoTix.Core.ViewModels.Sync
{
    public class SyncTraceListViewModel : PageViewModelBase
    {
        private List<SyncTrace> _traces;
        public List<SyncTrace> Traces
        {
            get => _traces;
            set
            {
                if (Equals(_traces, value)) return;
                _traces = value;
                RaisePropertyChanged();
            }
        }

        public SyncTraceListViewModel()
        {
            List<SyncTrace>? traces = GlobalSettings.Current.SyncTraces;
            if (traces is not null && traces.Any())
            {
                traces.ForEach(x => x.ComputeDuration());
            }
            // Traces stays null when no list is stored. The sorted copy is a new list, separate
            // from the stored one.
            Traces = traces?.OrderByDescending(x => x.StartDate).ToList();
        }

        public void Clean()
        {
            GlobalSettings.Current.SyncTraces = new List<SyncTrace>();
            GlobalSettings.Save();

            // Binds the same empty list instance that was just saved.
            Traces = GlobalSettings.Current.SyncTraces;
        }
    }
}
