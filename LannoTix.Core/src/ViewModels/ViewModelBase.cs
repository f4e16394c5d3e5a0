/*
 * Shared state for view models: a message box, busy/refresh/progress flags with change
 * notification, and helpers for connectivity checks, main-thread progress updates and turning
 * web-service failures into messages. Subclasses call VerificationAndLock before guarded work and
 * SetMessageAndReturn after service calls. OnLeave is virtual and runs on page exit.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using Mobile.Core.Views;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;

namespace LannoTix.Core.ViewModels
{
    public class ViewModelBase : PropertyNotification
    {
        public MessageBoxViewModel MessageBox { get; } = new MessageBoxViewModel();

        /// <summary>
        /// One per instance, unlike the static semaphore in SynchronizationViewModel; no code here
        /// releases it.
        /// </summary>
        protected readonly SemaphoreSlim ValidationSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Volatile and notified on every set, even when the value is unchanged, unlike the other
        /// flags.
        /// </summary>
        private volatile bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged("IsRefreshing");
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        private string _busyMessage;
        public string BusyMessage
        {
            get => _busyMessage;
            set
            {
                if (string.Equals(_busyMessage, value, StringComparison.Ordinal)) return;
                _busyMessage = value;
                RaisePropertyChanged(nameof(BusyMessage));
            }
        }

        private bool _workInProgress;
        public bool WorkInProgress
        {
            get => _workInProgress;
            set
            {
                if (_workInProgress == value) return;
                _workInProgress = value;
                RaisePropertyChanged(nameof(WorkInProgress));
            }
        }

        protected void ShowProgressBar(bool workInProgress)
        {
            // Routes the assignment through App.InvokeOnMainThread, so the WorkInProgress change
            // is raised from the main thread.
            App.InvokeOnMainThread(() => WorkInProgress = workInProgress);
        }

        /// <summary>
        /// Waits on ValidationSemaphore, then checks connectivity. Offline shows a warning and
        /// returns false; online sets IsBusy and returns true. The semaphore stays held on both
        /// paths, so each caller must Release it, even after a false result, or the next call waits
        /// forever.
        /// </summary>
        protected async Task<bool> VerificationAndLock()
        {
            await ValidationSemaphore.WaitAsync();
            var connectivityService = MobileUnity.Resolve<IConnectivityService>();
            if (!connectivityService.IsConnected)
            {
                MessageBox.SetMessage(MessageType.Warning, "Connectez vous à internet", false);
                return false;
            }

            IsBusy = true;

            return true;
        }

        public virtual async Task OnLeave()
        {
            // Bug sur Android : Bien réinitialiser/se débarrasser des bindings avant de quitter la page
            // Unhandled Exception:  Java.Lang.IllegalArgumentException: View=Mobile.Core.Controllers.CustomControls
            // DefinedInXaml.AdvancedButton{Microsoft.Maui.Controls.Button} not attached to window manager
            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
            {
                // Awaited, so on Android OnLeave completes only after the flags are reset and the
                // 500 ms delay has passed. Other platforms return at once.
                await App.InvokeOnMainThreadAsync(async () =>
                {
                    IsBusy = false;
                    IsRefreshing = false;
                    WorkInProgress = false;

                    await Task.Delay(500);
                });
            }
        }

        /// <summary>
        /// Returns true for a successful result; otherwise shows the service's message in
        /// MessageBox and returns false.
        /// </summary>
        protected bool SetMessageAndReturn(IWebServiceBase restService)
        {
            if (restService.IsSuccess) return true;

            MessageBox.SetMessage(restService);
            return false;
        }
    }
}
