/*
 * Loads the bulk SMS send logs from the local database, newest first, and exposes them through
 * Traces for binding. CleanTraces empties both SMS log tables and then reloads. IncludeLogsAt0 is
 * only read when Initialize runs, so changing it has no effect until the next call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.ViewModels.Sms
{
    public class RemindersSummaryViewModel : ViewModelBase
    {
        private IEnumerable<SmsBulkLog> _traces;
        private bool _includeLogsAt0;

        public IEnumerable<SmsBulkLog> Traces
        {
            get => _traces;
            set
            {
                if (Equals(_traces, value))
                    return;
                _traces = value;
                RaisePropertyChanged();
            }
        }

        public bool IncludeLogsAt0
        {
            get => _includeLogsAt0;
            set
            {
                if (_includeLogsAt0 == value)
                    return;
                _includeLogsAt0 = value;
                RaisePropertyChanged();
            }
        }

        public async Task Initialize()
        {
            // The ordering and the optional filter below are deferred LINQ queries over the
            // fetched list, so Traces holds a query that is re-evaluated each time it is
            // enumerated.
            IEnumerable<SmsBulkLog> items = (await DbAccessor.Current.GetAllAsync<SmsBulkLog>()).OrderByDescending(x => x.Date);
            if (!IncludeLogsAt0)
                items = items.Where(x => x.SmsSent > 0);
            
            Traces = items;
        }

        public async Task CleanTraces()
        {
            await DbAccessor.Current.DeleteAllAsync<SmsBulkLog>();
            await DbAccessor.Current.DeleteAllAsync<SmsLogItem>();

            // This reload applies no SmsSent filter, unlike Initialize.
            var items = await DbAccessor.Current.GetAllAsync<SmsBulkLog>();
            Traces = items.OrderByDescending(x => x.Date);
        }
    }
}
