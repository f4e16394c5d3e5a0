/*
 * Keeps the list of on-hold appointments for a to-do screen. Initialize first shows the locally
 * cached list, then refreshes from the server; both run on a background task and publish the list
 * through App.InvokeOnMainThread. Each load fills motives and assets into the appointments before
 * the list is replaced. Refreshes are serialized by a one-slot semaphore and skipped when offline
 * or when the server refresh fails, leaving the cached list shown.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Repositories;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Helpers;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces;

namespace LannoTix.Core.ViewModels.Appointments
{
    public class AppointmentToDoViewModel : PageViewModelBase, IHaveRefreshCommand
    {
        /// <summary>
        /// Allows one RefreshAsync at a time; callers that pass the IsRefreshing check together
        /// queue here.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);
        private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
        private readonly AssetRepository _assetRepository = MobileUnity.Resolve<AssetRepository>();
        private readonly MotiveRepository _motiveRepository = MobileUnity.Resolve<MotiveRepository>();

        private List<Appointment> _appointmentsToDo;
        public List<Appointment> AppointmentsToDo
        {
            get => _appointmentsToDo;
            set
            {
                if (Equals(_appointmentsToDo, value))
                    return;
                _appointmentsToDo = value;
                RaisePropertyChanged(() => AppointmentsToDo);
            }
        }

        /// <summary>
        /// A new Command is created on each read of the property.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => { await RefreshAsync(); });

        public async Task Initialize()
        {
            await Task.Run(async () =>
            {
                await GetCachedAppointments();
                await RefreshAsync();
            });
        }

        private async Task GetCachedAppointments()
        {
            // gets appointments to do
            var appointmentsToDo = await _appointmentRepository.OnHold();
            await _motiveRepository.FillAppointments(appointmentsToDo);
            await _assetRepository.FillAppointments(appointmentsToDo);
            // The list is assigned on the main thread because this runs inside Task.Run.
            App.InvokeOnMainThread(() => { AppointmentsToDo = appointmentsToDo.ToList(); });
        }

        public async Task Refresh()
        {
            await Task.Run(RefreshAsync);
        }

        private async Task RefreshAsync()
        {
            // Returns at once while a refresh is running instead of queueing another.
            if (IsRefreshing)
                return;
            await _refreshSemaphore.WaitAsync();

            IsRefreshing = true;
            ShowProgressBar(true);
            try
            {
                var connectivityService = MobileUnity.Resolve<LannoTix.Core.Interfaces.IConnectivityService>();
                // The return inside try still runs the finally, so the progress bar is hidden and
                // the semaphore released.
                if (!connectivityService.IsConnected)
                    return;

                await RefreshAppointments();
            }
            finally
            {
                ShowProgressBar(false);

                IsRefreshing = false;
                _refreshSemaphore.Release();
            }
        }

        private async Task RefreshAppointments()
        {
            var response = await _appointmentRepository.Refresh();
            // On failure the previously published list stays unchanged.
            if (!response.IsSuccess)
                return;
            // gets appointments to do
            var appToDo = await _appointmentRepository.OnHold();
            await _motiveRepository.FillAppointments(appToDo);
            await _assetRepository.FillAppointments(appToDo);
            App.InvokeOnMainThread(() => { AppointmentsToDo = appToDo.ToList(); });
        }
    }
}
