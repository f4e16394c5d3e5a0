/*
 * Agenda settings view hosted by a parent page: showing it sets the toggle from the stored
 * office-sync setting, hiding it asks the view model to verify, and tapping office sync opens a
 * warning modal.
 */
namespace LannoTix.Core.Views.Xaml.Parameters
{
	using System;
	using System.Threading.Tasks;
	using Models.Local;
	using PagesBase;
	using ViewModels.Parameters;
	using Mobile.Core.Views.Materials;
	using LannoTix.Core.Interfaces.Views;
	using LannoTix.Core.Views.MarkupExtensions;


	public partial class AgendaParametersView : IWrappedView
	{
		/// <summary>
		/// Stays set while the modal push is awaited, so repeated taps push only one warning.
		/// </summary>
		bool _lock = false;
		ContentPageBase _parentPage;

		#region Constructors

		public AgendaParametersView()
		{
			InitializeComponent();
		}
		#endregion

		#region Methods

		/// <summary>
		/// BindingContext must be an AgendaParametersViewModel, or the cast throws.
		/// </summary>
		public Task OnDisappearing()
		{
			((AgendaParametersViewModel)BindingContext).Verify();

			return Task.FromResult(0);
		}

		public ContentPageBase ParentPage
		{
			get { return _parentPage; }
			set
			{
				// Assigning the same page again raises no change notification.
				if (Equals(_parentPage, value))
				{
					return;
				}
				_parentPage = value;
				OnPropertyChanged();
			}
		}

		public string Title
		{
			get { return "Paramètres de l'agenda"; }
		}

		public Task OnAppearing()
		{
			CheckBox.IsToggled = UserSettings.Current.SyncOffice;
			return Task.FromResult(0);
		}
		#endregion
        private async void OfficeSync_OnTapped(object sender, EventArgs eventArgs)
        {
			if (_lock)
				return;
			_lock = true;
			await Navigation.PushModalAsync(new SyncWarningView());
            _lock = false;
        }

    }
}
