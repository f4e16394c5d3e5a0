/*
 * Code-behind for the login page. On its first appearance it tries an automatic connection: on
 * success it routes to the new-version page or the home page, otherwise it plays a staggered
 * entrance animation. The login button connects, refreshes the office data and may resync, then
 * checks for a new version before leaving. Push data or shared files given to the constructors are
 * handed on unchanged to whichever page comes next.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LannoTix.Core.ViewModels;
using LannoTix.Core.ViewModels.Account;
using System.Collections.Generic;
using Mobile.Core.Helpers;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.Resources;
using LannoTix.Core.Services;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.CreateAccount;

namespace LannoTix.Core.Views.Xaml.Login
{
	public partial class LoginView
	{
        /// <summary>
        /// Static flag shared by every instance; after a successful auto-connect with no new
        /// version, a set flag is cleared and the home navigation is skipped.
        /// </summary>
        public static bool HasSetPage = false;
        #region attributes

        /// <summary>
        /// DominoIn animates these views in list order.
        /// </summary>
        private readonly List<View> _viewsToAnimate;
        private readonly LoginViewModel _loginViewModel;
        /// <summary>
        /// Makes auto-connect and the animation run only once per instance, not again when the page
        /// reappears after a pushed or modal page closes.
        /// </summary>
        private bool _hasAppeared = false;
        /// <summary>
        /// Stays null unless the push-data constructor is used; it is passed on as is.
        /// </summary>
        private PushNotificationDataModel _pushData;
        private List<string> _sharedFiles;
        private static readonly string LogoResource = AppConfigMobile.IsSmsApp ? "MonRdvKine-SMS.png" : "MonRdvKine.png";
        #endregion

        #region constructors
		public LoginView()
		{
            NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();
			// Read after InitializeComponent so the XAML-assigned context exists; the cast throws
			// if it is not a LoginViewModel.
			_loginViewModel = (LoginViewModel)BindingContext;
			LogoImage.Source = LocalImageSource.FromFile(LogoResource);
            _viewsToAnimate = new List<View>
			{
				LogoImage,
				IntroLabel,
				LoginEntry,
				PasswordEntry,
				LoginButton,
				CreateAccountButton,
				ForgotLoginButton,
				ForgotPasswordButton,
				ConfidentialityButton
			};
		}

        /// <summary>
        /// Chains to this() so the controls and animation list are built before the payload is
        /// stored.
        /// </summary>
        public LoginView(PushNotificationDataModel pushData) : this()
        {
            _pushData = pushData;
        }

        public LoginView(List<string> sharedFiles) : this()
        {
            _sharedFiles = sharedFiles;
        }

        #endregion

        #region event handler

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (_hasAppeared)
                return;

            _hasAppeared = true;

            // A successful auto-connect returns before the animation, so the form never animates
            // in.
            if (await _loginViewModel.AutoConnect())
            {
                // connexion automatique
                if (await _loginViewModel.CheckVersion())
                    await Navigation.PushAsync(new NewVersionView(_pushData, _sharedFiles, true));
                else
                {
	                if (HasSetPage)
		                HasSetPage = false;
	                else
                        await NavigationService.ToHomePage(_pushData, _sharedFiles, false, _loginViewModel.IsNewVersion);
                }

                return;
            }
            // animation d'apparition
            await AnimationHelper.DominoIn(_viewsToAnimate);
        }

        private async void LoginButton_OnClicked(object sender, System.EventArgs e)
        {
	        PasswordEntry.IsEnabled = false;
	        PasswordEntry.IsEnabled = true;
            // animation du bouton
            await AnimationHelper.TapButtonAnimation(sender);

            // connexion à l'espace pro
            if (!await _loginViewModel.Connect())
                return;

            // The office refresh runs before the version check; a resync happens only when Refresh
            // returns true and the SyncOffice setting is on.
            var office = MobileUnity.Resolve<OfficeRepository>();
            if (await office.Refresh(true) && UserSettings.Current.SyncOffice)
            {
                var vm = new SynchronizationViewModel();
                await vm.ReSync();
            }

            // vérification d'une mise à jour
            if (await _loginViewModel.CheckVersion())
            {
                // Replaces the whole main page instead of pushing, so the login page leaves the
                // navigation stack; this is skipped when there is no current application.
                if (Application.Current != null)
                    Application.Current.MainPage = new NavigationPageBase(new NewVersionView(_pushData, _sharedFiles, true));
            }
            else
                await NavigationService.ToHomePage(_pushData, _sharedFiles);
        }

        private async void CreateAccountButton_OnClicked(object sender, System.EventArgs e)
        {
            // animation du bouton
            await AnimationHelper.TapButtonAnimation(sender);

            // The tracking event is sent before the account-creation page replaces the main
            // navigation page.
            MobileUnity.Resolve<Mobile.Core.Interfaces.ITracker>().Send("App", "Create Account dispatcher", "Create account dispatcher", 0);
            // passage à la page de création de compte
            NavigationService.SetMainNavigationPage(new AccountCreationDispatcher());
        }

        private void ConfidentialityButton_OnClicked(object sender, System.EventArgs e)
        {
            MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>().OpenUrl("https://rdv-praticien.example/u/0/Accueil/Confidentialite", false);
        }

        /// <summary>
        /// ForgotView gets false here, while the password button passes true.
        /// </summary>
        private async void ForgotLoginButton_OnClicked(object sender, System.EventArgs e)
        {
            // animation du bouton
            await AnimationHelper.TapButtonAnimation(sender);

            // passage à la page d'oubli des identifiants
            await Navigation.PushModalAsync(new ForgotView(false));
        }

        private async void ForgotPasswordButton_OnClicked(object sender, System.EventArgs e)
        {
            // animation du bouton
            await AnimationHelper.TapButtonAnimation(sender);
            
            // passage à la page d'oubli du mot de passe
            await Navigation.PushModalAsync(new ForgotView(true));
        }

        #endregion
	}
}
