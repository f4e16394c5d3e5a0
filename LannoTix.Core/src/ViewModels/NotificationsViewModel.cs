/*
 * Shows locally stored notifications in pages of 50 and syncs that store with the server.
 * Initialize runs on a background task: it loads the first page from the repository, marks
 * everything as read on the server when online, then refreshes. A successful refresh reloads the
 * first page, which resets the paging position, and LoadMoreNotifications appends the next page.
 * One semaphore serialises paging reads so that two callers cannot read and move the position at
 * once; the other serialises refreshes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Repositories;

namespace LannoTix.Core.ViewModels
{
    public class NotificationsViewModel : PageViewModelBase, IHaveRefreshCommand
    {
        private const int NotificationBulkCount = 50;
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(initialCount: 1);
        private readonly SemaphoreSlim _notificationSemaphore = new SemaphoreSlim(initialCount: 1);
        private readonly NotificationRepository _notificationRepository = MobileUnity.Resolve<NotificationRepository>();
        /// <summary>
        /// Offset of the next page to read. It is reset to 50 after the first page and moves
        /// forward by 50 after each further page, so reads start at 0, 50, 100 and so on.
        /// </summary>
        private int _notificationSkipPosition;
        private UpdatableList<NotificationModel> _lastNotifications = new UpdatableList<NotificationModel>(10);
        public UpdatableList<NotificationModel> LastNotifications
        {
            get => _lastNotifications;
            set => Set(value, RaisePropertyChanged, ref _lastNotifications);
        }
        /// <summary>
        /// A new command instance is created on each read of this property.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await RefreshAsync());
        public async Task Initialize()
        {
            LastNotifications.NoMoreData = false;
            // Run refresh on background
            await Task.Run(async () =>
            {
                await GetCachedNotifications();
                if (MobileUnity.Resolve<IConnectivityService>().IsConnected)
                {
                    await MobileUnity.Resolve<INotificationWebService>().MarkAllAsRead();
                }
                await RefreshAsync();
            });
        }
        private async Task GetCachedNotifications()
        {
            var lastNotifications = await GetLastNotifications();
            // The read runs on the calling background task, and only the replacement of the
            // displayed list is sent to the main thread.
            App.InvokeOnMainThread(() => LastNotifications.SetList(lastNotifications));
        }
        private async Task<IEnumerable<NotificationModel>> GetLastNotifications()
        {
            await _notificationSemaphore.WaitAsync();
            try
            {
                LastNotifications.NoMoreData = false;
                var results = await GetNotifications(0);
                _notificationSkipPosition = NotificationBulkCount;
                return results;
            }
            finally
            {
                _notificationSemaphore.Release();
            }
        }
        private async Task<IEnumerable<NotificationModel>> GetNotifications(int skip)
        {
            try
            {
                LastNotifications.IsLoading = true;
                var results = await _notificationRepository.All(NotificationBulkCount, skip);
                // A page shorter than 50 items, including an empty one, marks the end of data. A
                // page of exactly 50 leaves NoMoreData false even if nothing follows; the next
                // load then returns 0 items and sets it.
                if (results.Count() < NotificationBulkCount)
                {
                    LastNotifications.NoMoreData = true;
                }
                return results;
            }
            finally
            {
                LastNotifications.IsLoading = false;
            }
        }
        public async Task LoadMoreNotifications()
        {
            await _notificationSemaphore.WaitAsync();
            try
            {
                var results = await GetNotifications(_notificationSkipPosition);
                // The position advances by a full page even when fewer items came back.
                _notificationSkipPosition += NotificationBulkCount;
                LastNotifications.AddRange(results);
            }
            finally
            {
                _notificationSemaphore.Release();
            }
        }
        public async Task Refresh()
        {
            // Run refresh on background
            await Task.Run(RefreshAsync);
        }
        private async Task RefreshAsync()
        {
            // A call that arrives while a refresh is running returns at once instead of waiting on
            // the semaphore.
            if (IsRefreshing)
            {
                // refresh is already in progress
                return;
            }
            await _refreshSemaphore.WaitAsync();
            IsRefreshing = true;
            ShowProgressBar(true);
            try
            {
                if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
                {
                    // When offline, nothing is fetched, but the finally block still hides the
                    // progress bar and clears the flag.
                    return;
                }
                await RefreshNotifications();
            }
            finally
            {
                ShowProgressBar(false);
                IsRefreshing = false;
                _refreshSemaphore.Release();
            }
        }
        private async Task RefreshNotifications()
        {
            var result = await _notificationRepository.Refresh();
            if (!result.IsSuccess)
            {
                // A failed sync leaves the displayed list unchanged.
                return;
            }
            await GetCachedNotifications();
        }
    }
}
