/*
 * Shows a modal popup that runs a resync through its view model as soon as it appears, then closes
 * itself. Until that resync finishes, back presses are swallowed and pulse a warning instead. The
 * screen is kept awake while the popup is shown, except on WinUI.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Devices;
using LannoTix.Core.Extensions;
using LannoTix.Core.Resources;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.UserControls;
using Mobile.Core.Models.Api;

namespace LannoTix.Core.Views.Xaml
{
	public partial class SynchronizationView : PopupPage
	{
		private readonly SynchronizationViewModel _synchronizationViewModel;

		/// <summary>
		/// Set only after ReSync completes, and decides whether the back button may dismiss the
		/// popup.
		/// </summary>
		private bool _isSyncFinished;

		public SynchronizationView(SynchronizationViewModel synchronizationViewModel)
		{
			_synchronizationViewModel = synchronizationViewModel;
			BindingContext = synchronizationViewModel;

			InitializeComponent();

			HideCloseButton();
		}

		/// <summary>
		/// Builds its own view model; a forced resync also reveals the office-changed message.
		/// </summary>
		public SynchronizationView(bool isForceResync = false) : this(new SynchronizationViewModel())
		{
			OfficeChangedMessage.IsVisible = isForceResync;
		}

		protected override bool OnBackButtonPressed()
		{
			if (_isSyncFinished)
			{
				return base.OnBackButtonPressed();
			}

			Animation animation = new Animation(v =>
			{
				// Scale goes from 1 up to 1.25 at v = 0.5 and back to 1, giving one pulse over
				// 1000 ms.
				var scale = v < 0.5 ? 1d + 0.5 * v : 1d + 0.5 * (1d - v);
				WarningMessage.ScaleX = scale;
				WarningMessage.ScaleY = scale;
			}, 0, 1);
			animation.Commit(this,
				"warning",
				rate: 16,
				length: 1000,
				easing: Easing.Linear);
			// Returning true consumes the back press, so the popup stays open.
			return true;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (DeviceInfo.Platform != DevicePlatform.WinUI)
			{
				DeviceDisplay.KeepScreenOn = true;
			}

			await _synchronizationViewModel.ReSync();
			_isSyncFinished = true;
			try
			{
				await Navigation.PopModalAsync();
			}
			catch (ArgumentOutOfRangeException)
			{
				// Popup déjà fermée.
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			if (DeviceInfo.Platform != DevicePlatform.WinUI)
			{
				// Undoes the keep-awake setting made in OnAppearing.
				DeviceDisplay.KeepScreenOn = false;
			}
		}
	}
}
