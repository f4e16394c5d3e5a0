/*
 * Decides which QR codes can be shown, based on the office data kept in user settings. Initialize
 * checks the stored data first. Only when neither an office code nor a physician code is available
 * does it force a refresh of the office repository and check again. RefreshOffice does nothing
 * when offline or already busy, and IsBusy is cleared in finally even if the refresh fails.
 */
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;

namespace LannoTix.Core.ViewModels
{
    public class QrCodeViewModel : PageViewModelBase
    {
        private bool _hasCodes;
        public bool HasCodes
        {
            get => _hasCodes;
            set => Set(value, RaisePropertyChanged, ref _hasCodes);
        }
        private bool _hasOfficeCode;
        public bool HasOfficeCode
        {
            get => _hasOfficeCode;
            set => Set(value, RaisePropertyChanged, ref _hasOfficeCode);
        }
        private bool _hasPhysicianCode;
        public bool HasPhysicianCode
        {
            get => _hasPhysicianCode;
            set => Set(value, RaisePropertyChanged, ref _hasPhysicianCode);
        }
        private OfficePhysicians _office;
        public OfficePhysicians Office
        {
            get => _office;
            set => Set(value, RaisePropertyChanged, ref _office);
        }
        public async Task Initialize()
        {
            VerifyCodes();
            if (HasCodes)
            {
                return;
            }
            await RefreshOffice();
            VerifyCodes();
        }
        private void VerifyCodes()
        {
            Office = UserSettings.Current?.OfficePhysicians;
            HasOfficeCode = Office?.AllOffices?.Any() == true;
            // A physician code needs a non-empty SeoName on the current entry. A null Office gives
            // false.
            HasPhysicianCode = !string.IsNullOrEmpty(Office?.GetCurrent().SeoName);
            // Either code is enough for HasCodes, so Initialize skips the refresh when only one of
            // the two exists.
            HasCodes = HasOfficeCode || HasPhysicianCode;
        }
        public async Task RefreshOffice()
        {
            if (!IsConnected || IsBusy)
            {
                return;
            }
            try
            {
                IsBusy = true;
                await MobileUnity.Resolve<OfficeRepository>().Refresh(force: true);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
