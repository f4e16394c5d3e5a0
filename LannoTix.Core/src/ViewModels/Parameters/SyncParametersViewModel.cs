/*
 * Shows the sync settings and links office physicians to the physicians known by the local engine.
 * The auto-sync flag and the three start dates are read straight from the current user settings
 * and saved on every change. Initialize runs the sync verification first and, only if it succeeds,
 * rebuilds the physician mapping and stores it back in the user settings. The verification view
 * model is given Initialize as its callback.
 */
using Mobile.Core.Helpers;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Sync;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Sync;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Core.ViewModels.Parameters;

public class SyncParametersViewModel : PageViewModelBase
{
    /// <summary>
    /// Captured once at construction; every setter below writes into it and saves immediately, so
    /// each change persists on its own.
    /// </summary>
    private readonly UserSettings _userSettings;

    public SyncParametersViewModel()
    {
        _userSettings = UserSettings.Current;
        // Hands this view model's own Initialize to the verification view model as its callback.
        SyncVerificationViewModel = new SyncVerificationViewModel(Initialize);
    }
    public SyncVerificationViewModel SyncVerificationViewModel { get; }

    private List<PhysicianMapping> _permanentPhysicians;
    public List<PhysicianMapping> PermanentPhysicians
    {
        get => _permanentPhysicians;
        set
        {
            if (Equals(_permanentPhysicians, value)) return;
            _permanentPhysicians = value;
            RaisePropertyChanged();
        }
    }
    private List<PhysicianMapping> _substitutePhysicians;
    public List<PhysicianMapping> SubstitutePhysicians
    {
        get => _substitutePhysicians;
        set
        {
            if (Equals(_substitutePhysicians, value)) return;
            _substitutePhysicians = value;
            RaisePropertyChanged();
        }
    }

    public bool VegaAutoSync
    {
        get => _userSettings.VegaAutoSync;
        set
        {
            // Compares against the stored value, so an unchanged value triggers no save and no
            // notification.
            if (VegaAutoSync == value) return;
            _userSettings.VegaAutoSync = value;
            _userSettings.Save();
            RaisePropertyChanged();
        }
    }

    public DateTime? PatientSyncStartDate
    {
        get => _userSettings.PatientSyncStartDate;
        set
        {
            // Nullable comparison: two nulls are equal, so clearing an already empty date saves
            // nothing.
            if (PatientSyncStartDate == value) return;
            _userSettings.PatientSyncStartDate = value;
            _userSettings.Save();
            RaisePropertyChanged();
        }
    }
    public DateTime? AppointmentsSyncStartDate
    {
        get => _userSettings.AppointmentsSyncStartDate;
        set
        {
            if (AppointmentsSyncStartDate == value) return;
            _userSettings.AppointmentsSyncStartDate = value;
            _userSettings.Save();
            RaisePropertyChanged();
        }
    }
    public DateTime? PaymentsSyncStartDate
    {
        get => _userSettings.PaymentsSyncStartDate;
        set
        {
            if (PaymentsSyncStartDate == value) return;
            _userSettings.PaymentsSyncStartDate = value;
            _userSettings.Save();
            RaisePropertyChanged();
        }
    }

    public async Task Initialize()
    {
        await SyncVerificationViewModel.Initialize();
        // The physician mapping is only rebuilt after a successful verification.
        if (SyncVerificationViewModel.IsSuccess)
        {
            await MapToLocal();
        }
    }

    private static async Task MapToLocal()
    {
        var officeService = MobileUnity.Resolve<OfficeRepository>();
        var office = await officeService.Get(false);
        // A missing stored mapping starts as an empty list. FillPermanentPhysicians fills it in
        // place, and the assignment below stores it when it was null.
        var localMapping = UserSettings.Current.VegaPhysicianMapping ?? [];
        var localService = MobileUnity.Resolve<IBridgeService>().GetEngineService();
        var localPhysicians = localService.GetPhysicians();
        FillPermanentPhysicians(office, localMapping, localPhysicians);

        UserSettings.Current.VegaPhysicianMapping = localMapping;
        UserSettings.Current.Save();
    }

    private static void FillPermanentPhysicians(OfficePhysicians office, List<PhysicianMapping> localMapping, List<LocalPhysician> localPhysicians)
    {
        // Local physicians flagged as replacing are excluded both from matching and from the
        // candidate lists.
        localPhysicians = localPhysicians.Where(x => !x.IsReplacing).ToList();
        foreach (var physician in office.Physicians)
        {
            // Looks for an existing non-replacing mapping of this office physician, by office id.
            var physicianMapping = localMapping.FirstOrDefault(x => x.OfficePhysician.Id == physician.Id && !x.IsReplacing);
            // An existing link is refreshed by RefPS against the current local list; it becomes
            // null if that RefPS is no longer among the non-replacing physicians.
            if(physicianMapping?.LocalPhysician != null)
                physicianMapping.LocalPhysician = localPhysicians.FirstOrDefault(x => x.RefPS == physicianMapping.LocalPhysician.RefPS);
            else
            {
                physicianMapping ??= new PhysicianMapping {OfficePhysician = physician};
                // Names are matched by uppercasing both sides, turning hyphens into spaces on the
                // office side, and testing containment. For example, office first name
                // "Anne-Sophie" becomes "ANNE SOPHIE", which matches a local "ANNE SOPHIE" but not
                // "ANNE-SOPHIE", because the local side keeps its hyphen.
                var upperLastName = physician.LastName.ToUpper().Replace('-', ' ');
                var upperFirstName = physician.FirstName.ToUpper().Replace('-', ' ');
                physicianMapping.LocalPhysician = localPhysicians
                    .FirstOrDefault(x => x.LastName.ToUpper().Contains(upperLastName) && x.FirstName.ToUpper().Contains(upperFirstName));

                // Prevents a duplicate when an existing mapping had no local physician and was
                // only re-matched.
                if (!localMapping.Contains(physicianMapping))
                    localMapping.Add(physicianMapping);
            }
            // Every mapping gets the full filtered candidate list, whether or not a match was
            // found.
            physicianMapping.LocalPhysicians = localPhysicians;
        }
    }
}
