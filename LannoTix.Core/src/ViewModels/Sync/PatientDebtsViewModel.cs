/*
 * Fetches patient debts from the engine service, sorts them by the order picked from Order, and
 * exposes the sorted copy for binding, with error text for failed or partial loads. Initialize
 * runs sync verification first and calls Refresh only on success. Refresh stores the raw list
 * privately, and FilterPatientDebts builds the bound list from it, so re-sorting needs no new
 * fetch.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Sync;
using LannoTix.Core.Models.Bridge;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.ViewModels.Sync;

public class PatientDebtsViewModel : PageViewModelBase
{
    /// <summary>
    /// Unsorted list as returned by the engine service. It stays null until the first fetch
    /// completes.
    /// </summary>
    private List<PatientDebts> _patientDebts;
    public SyncVerificationViewModel SyncVerificationViewModel { get; }
    
    private PatientDebtsFilter _filter;
    public PatientDebtsFilter Filter
    {
        get => _filter;
        set
        {
            if (Equals(_filter, value))
            {
                return;
            }
            _filter = value;
            RaisePropertyChanged(nameof(Filter));
        }
    }
    
    private List<PatientDebts> _patientDebtsView;
    public List<PatientDebts> PatientDebts
    {
        get => _patientDebtsView;
        set
        {
            if (Equals(_patientDebtsView, value))
            {
                return;
            }
            _patientDebtsView = value;
            RaisePropertyChanged(nameof(PatientDebts));
        }
    }
    
    public ErrorViewModel Error { get; }
    public UploadDataFilesViewModel UploadViewModel { get; }
    
    private PickerItem<PatientDebtsOrder> _pickerItem;
    public PickerItem<PatientDebtsOrder> SelectedOrder {
        get => _pickerItem;
        set {
            if (Equals(_pickerItem, value))
            {
                return;
            }

            _pickerItem = value;
            RaisePropertyChanged(nameof(SelectedOrder));
        }
    }

    public List<PickerItem<PatientDebtsOrder>> Order { get; } = new() {
        new (PatientDebtsOrder.Date, "Date"),
        new (PatientDebtsOrder.DateDesc, "Date decroissante"),
        new (PatientDebtsOrder.Amount, "Montant"),
        new (PatientDebtsOrder.AmountDesc, "Montant décroissant"),
        new (PatientDebtsOrder.Session, "Nombre de séances"),
        new (PatientDebtsOrder.SessionDesc, "Nombre de séances décroissant"),
    };

    public PatientDebtsViewModel()
    {
        //Filter
        var setting    = UserSettings.Current;
        var filter     = setting.PatientDebtsFilter;
        // A missing saved filter is replaced by a default one and persisted immediately, so later
        // reads of the setting find it.
        if (filter == null)
        {
            filter                          = new();
            setting.PatientDebtsFilter = filter;
            setting.Save();
        }
        // If no entry has the saved order as its key, SelectedOrder stays null and sorting falls
        // back to ascending date.
        SelectedOrder = Order.FirstOrDefault(x => x.Key == filter.Order);
        
        UploadViewModel = MobileUnity.Resolve<UploadDataFilesViewModel>();
        Error             = new(UploadViewModel);
        // The verification view model receives Initialize as a delegate. Error was built just
        // before it with the same upload view model resolved above.
        SyncVerificationViewModel = new (Initialize);
    }
    
    public async Task Initialize()
    {
        await SyncVerificationViewModel.Initialize();
        
        if (!SyncVerificationViewModel.IsSuccess)
        {
            return;
        }
        
        await Refresh();
    }

    public async Task Refresh()
    {
        // Kept outside the catch so the exception can be reported from finally, before
        // IsRefreshing is cleared.
        Exception exception = null;
        try
        {
            IsRefreshing = true;
            Error.Reset();
            
            var bridgeService  = MobileUnity.Resolve<IBridgeService>().GetEngineService();
            // The fetch runs on a thread-pool thread. HasErrors and Errors are read afterwards
            // from the same service instance.
            await Task.Run(() =>
            {
                _patientDebts = bridgeService.GetPatientDebts();
            });
            // Service-reported errors do not abort the load: the messages are shown and logged,
            // and the returned list is still sorted and displayed.
            if (bridgeService.HasErrors)
            {
                Error.SetErrors("Terminé mais incomplet", bridgeService.Errors);
                await LogHelper.ReportErrorOrSave("Data reading error", bridgeService.Errors, true);
            }
            
            FilterPatientDebts();
        }
        catch (Exception ex)
        {
            exception = ex;
            Error.SetErrors("Le processus a été interrompu", $"{ex.GetType()} : {ex.Message}");
        }
        finally
        {
            if (exception != null)
            {
                await LogHelper.ReportErrorOrSave(exception);
            }
            
            IsRefreshing = false;
        }
    }

    public void FilterPatientDebts()
    {
        // Nothing to show before the first fetch or when GetPatientDebts returned null, so the
        // bound list is left as it was.
        if (_patientDebts == null)
        {
            return;
        }

        IEnumerable<PatientDebts> patientDebtsView = _patientDebts;

        patientDebtsView = OrderPatientList(patientDebtsView);
        
        // ToList always makes a new list, so the setter's comparison never matches and a change
        // notification is raised on every call.
        PatientDebts = patientDebtsView.ToList();
    }

    private IEnumerable<PatientDebts> OrderPatientList(IEnumerable<PatientDebts> patientDebts)
    {
        // Example: with SelectedOrder null, order is Date and patients are sorted by ascending
        // NextOrLastAppointmentDate. An enum value with no case leaves the input order unchanged,
        // and OrderBy keeps ties in the service's order.
        var order = SelectedOrder?.Key ?? PatientDebtsOrder.Date;

        switch (order)
        {
            case PatientDebtsOrder.Date:
                patientDebts = patientDebts.OrderBy(x => x.NextOrLastAppointmentDate);
                break;
            
            case PatientDebtsOrder.DateDesc:
                patientDebts = patientDebts.OrderByDescending(x => x.NextOrLastAppointmentDate);
                break;
            
            case PatientDebtsOrder.Amount:
                patientDebts = patientDebts.OrderBy(x => x.TotalSessions.Total);
                break;
            
            case PatientDebtsOrder.AmountDesc:
                patientDebts = patientDebts.OrderByDescending(x => x.TotalSessions.Total);
                break;
            
            case PatientDebtsOrder.Session:
                patientDebts = patientDebts.OrderBy(x => x.AppointmentsToBillCount);
                break;
            
            case PatientDebtsOrder.SessionDesc:
                patientDebts = patientDebts.OrderByDescending(x => x.AppointmentsToBillCount);
                break;
        }
        
        return patientDebts;
    }
}
