
/*
 * Code-behind for the home page: it adapts the layout for non-phone devices, counts page
 * constructions per app version to decide when to ask for a rating, and routes every tile tap to
 * its page. The constructor takes the view model from the XAML binding context and resets the main
 * page to the login view when that model raises Disconnect. On each appearance the page may show
 * the notification-permission modal, consume any pending push-notification data or shared files
 * once, handle the rating prompt, and run the view model's initialization, which can push a
 * synchronization modal. Nearly every tap handler first awaits a tap animation, then pushes its
 * destination page.
 */
using Microsoft.Maui.Platform;

using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Pages;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.WPF.Parameters;
using LannoTix.Core.Views.Xaml.Agenda;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using LannoTix.Core.Views.Xaml.Documents;
using LannoTix.Core.Views.Xaml.Login;
using LannoTix.Core.Views.Xaml.Notes;
using LannoTix.Core.Views.Xaml.Parameters;
using LannoTix.Core.Views.Xaml.PatientsView;
using LannoTix.Core.Views.Xaml.PatientViews;
using LannoTix.Core.Views.Xaml.SMS;
using LannoTix.Core.Views.Xaml.SyncTraceViews;
using LannoTix.Core.Views.Xaml.Videos;

using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;


namespace LannoTix.Core.Views.Xaml.HomeView;

public partial class HomeView
{
	#region Fields

	/// <summary>
	/// Image files that are loaded only when the device is not a phone.
	/// </summary>
	private static readonly string BackgroundResource = "landing-blurred.jpg";
	private static readonly string LogoResource = "logo.png";

	/// <summary>
	/// Settings keys set by InitializeRating; on WinUI they and the accessor stay null, and
	/// ManageRateItem returns before it reads them.
	/// </summary>
	private string _hasRatedKey;
	private string _rateLaterKey;
	private ISettingsAccessor _settingsAccessor;

	/// <summary>
	/// Number of times this page has been constructed for the current version, persisted under a
	/// key that includes the version name.
	/// </summary>
	private int _launchCount;

	private readonly ViewModels.HomeViewModel _homeViewModel;

	/// <summary>
	/// Pending push data, consumed and cleared by OpenPushData on the first appearance.
	/// </summary>
	private PushNotificationDataModel _pushData;

	private List<string> _sharedFiles;

	/// <summary>
	/// Set after the synchronization modal is pushed. When that modal closes and OnAppearing runs
	/// again, the flag is reset instead of re-initializing, so initialization runs again only on
	/// the appearance after that.
	/// </summary>
	private bool _hasResynced;
	
	#endregion

	#region Constructor

	public HomeView()
	{
		InitializeComponent();

		// The XAML must set a HomeViewModel as binding context; a null context makes the
		// subscription below throw.
		_homeViewModel = (ViewModels.HomeViewModel)BindingContext;
		_homeViewModel.Disconnect += (_, _) =>
		{
			if (Application.Current != null)
			{
				// Replacing the main page is marshalled to the UI thread, so the event can be
				// raised from any thread.
				App.InvokeOnMainThread(() =>
				{
					NavigationService.SetMainPage(new LoginView());
				});
			}
		};

		// Running this in the constructor means the launch count grows once per HomeView instance,
		// not once per appearance.
		InitializeRating();

		Title = AppConfigMobile.IsSmsApp ? "Rappels SMS MonRdvKiné" : "MonRdvKiné";

		TabletAdaptation();
	}

	
	public HomeView(PushNotificationDataModel pushData) : this()
	{
		_pushData = pushData;
	}

	public HomeView(List<string> sharedFiles) : this()
	{
		_sharedFiles = sharedFiles;
	}
	#endregion

	#region Override
	
	/// <summary>
	/// Adds a full-bleed background and a logo on tablets and desktops.
	/// </summary>
	private void TabletAdaptation()
	{
		if (DeviceInfo.Idiom == DeviceIdiom.Phone)
			return;

		NavigationPage.SetHasNavigationBar(this, false);

		var background = new Image
		{
			Source = LocalImageSource.FromFile(BackgroundResource),
			Aspect = Aspect.AspectFill
		};


		var logo = new Image
		{
			Source = LocalImageSource.FromFile(LogoResource),
			HeightRequest = 140,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Start,
			Margin = new Thickness(0, 20)
		};

		// Both images go in at index 0, so the background ends up first and the logo sits above
		// it, both under the XAML children. The panel's top margin of 180 clears the logo: 20 of
		// margin + 140 of height + 20 of margin.
		ContentGrid.Children.Insert(0, logo);
		ContentGrid.Children.Insert(0, background);

		IconsPanel.Margin = new Thickness(40, 180, 40, 0);
		IconsPanel.SeperatorSize = 20;
	}

	protected override async void OnAppearing()
	{
		if (UserSettings.Current.IsDevelopper)
		{
			TraceButton.IsVisible = true;
		}

		// The permission modal is shown only when neither setting is set, and never in the SMS
		// flavor.
		if (!UserSettings.Current.HasPopNotificationsParameters && !UserSettings.Current.HasRequestNotificationsOnIos)
		{
			if (AppConfigMobile.IsNotSmsApp)
				await Navigation.PushModalAsync(new NavigationPageBase(new PageWrapper<ActivatePushNotificationsView>(new ActivatePushNotificationsView(true))));
		}

		// Routing and rating are started together, and the method waits for both before checking
		// synchronization.
		await Task.WhenAll(Redirect(), ManageRateItem());

		if (!_hasResynced)
		{
			// A true result means data must be synchronized, which is done in a modal view.
			var needSynchro = await _homeViewModel.Initialize(true);

			if (needSynchro)
			{
				await Navigation.PushModalAsync(new SynchronizationView(true));

				_hasResynced = true;
			}
		}
		else
		{
			_hasResynced = false;
		}

		base.OnAppearing();
	}

	/// <summary>
	/// Push-notification data takes precedence; shared files are opened only when there was no push
	/// data.
	/// </summary>
	async Task Redirect()
	{
		var result1 = await OpenPushData();
		if (!result1)
			await OpenSharedFiles();
	}

	/// <summary>
	/// Returns true whenever push data was present, even if no page was resolved for it. Clearing
	/// it prevents the same page from opening again on the next appearance.
	/// </summary>
	async Task<bool> OpenPushData()
	{
		if (_pushData == null)
			return false;

		var page = await PushNotificationHelper.GetPageToOpen(_pushData);

		if (page != null)
			await Navigation.PushAsync(page);

		_pushData = null;

		return true;
	}

	/// <summary>
	/// Shared files are handed to a new-document page and then cleared, so they are opened once.
	/// </summary>
	async Task<bool> OpenSharedFiles()
	{
		if (_sharedFiles == null)
			return false;

		var view = new NewDocumentView(false, null, _sharedFiles, NewDocumentAction.None);
		await Navigation.PushAsync(view);

		_sharedFiles = null;

		return true;
	}
	#endregion

	#region Code-behind

	/// <summary>
	/// Does nothing on WinUI. On Android the rating keys ignore the version, so a choice survives
	/// updates. Elsewhere the keys carry the version name, so the question returns after each
	/// update. The launch-count key always carries the version, so counting restarts at each
	/// version.
	/// </summary>
	void InitializeRating()
	{
		if (DeviceInfo.Platform == DevicePlatform.WinUI)
			return;

		_settingsAccessor = MobileUnity.Resolve<ISettingsAccessor>();

		var versionName = MobileUnity.Resolve<IAppLocalInfo>().VersionName;
		if (DeviceInfo.Platform == DevicePlatform.Android)
		{
			_hasRatedKey = "hasRated";
			_rateLaterKey = "rateLater";
		}
		else
		{
			_hasRatedKey = $"hasRated{versionName}";
			_rateLaterKey = $"rateLater{versionName}";
		}

		var launchCountKey = $"launchCount{versionName}";
		_launchCount = _settingsAccessor.ReadInt(launchCountKey);
		_launchCount++;

		_settingsAccessor.Add(launchCountKey, _launchCount);
	}

	/// <summary>
	/// Decides between three outcomes. If the user has already rated, the menu item is hidden. From
	/// the fifth construction onwards, a stored "later" choice shows the item, and otherwise the
	/// dialog is shown if the device is online. Example: the fifth HomeView of a version, no stored
	/// flags, connected: the question is asked. Below five, visibility is left as the XAML sets it.
	/// </summary>
	async Task ManageRateItem()
	{
		if (AppConfigMobile.IsSmsApp || DeviceInfo.Platform == DevicePlatform.WinUI)
			return;

		if (_settingsAccessor.ReadBoolean(_hasRatedKey))
		{
			RateItem.IsVisible = false;
		}
		else if (_launchCount >= 5)
		{
			if (_settingsAccessor.ReadBoolean(_rateLaterKey))
			{
				RateItem.IsVisible = true;
			}
			else
			{
				if (MobileUnity.Resolve<IConnectivityService>().IsConnected)
				{
					await ShowRateQuestion();
				}
			}
		}
	}

	/// <summary>
	/// Records the rating choice and hides the item before opening the store, so the prompt does
	/// not return.
	/// </summary>
	async void RateApp_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		MobileUnity.Resolve<ITracker>().Send("Store", "Rate", "Rate now");
		_settingsAccessor.Add(_hasRatedKey, true);
		RateItem.IsVisible = false;
		MobileUnity.Resolve<IDeviceApi>().RateApp();
	}

	/// <summary>
	/// "Oui" behaves like the menu item. "Plus tard" stores the rate-later flag, so from then on
	/// the menu item is shown instead of the dialog.
	/// </summary>
	async Task ShowRateQuestion()
	{
		var answer = await DisplayAlert("Noter MonRdvKiné", "Que diriez-vous de noter l'application?", "Oui", "Plus tard");
		if (answer)
		{
			MobileUnity.Resolve<ITracker>().Send("Store", "Rate", "Rate now");
			_settingsAccessor.Add(_hasRatedKey, true);
			RateItem.IsVisible = false;
			MobileUnity.Resolve<IDeviceApi>().RateApp();
		}
		else
		{
			await DisplayAlert("Noter plus tard", "Vous pourrez noter l'application depuis la page d'accueil.", "Ok");
			MobileUnity.Resolve<ITracker>().Send("Store", "Rate", "Rate later");
			_settingsAccessor.Add(_rateLaterKey, true);
			RateItem.IsVisible = true;
		}
	}

	async void NavigateToAgenda_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		await Navigation.PushAsync(new AgendaViewV2());
	}

	async void NavigateToPatients_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new PatientsTabbedView());
	}

	/// <summary>
	/// Non-phone devices get a different parameters page.
	/// </summary>
	async void NavigateToParameters_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		if (DeviceInfo.Idiom != DeviceIdiom.Phone)
		{
			await Navigation.PushAsync(new WpfParametersView());
		}
		else
		{
			await Navigation.PushAsync(new ParametersView(false));
		}
	}

	async void NavigateToNewPatient_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new PatientEditView());
	}
	
	/// <summary>
	/// The SMS flavor opens the reminder sender; the other flavor shows an information page.
	/// </summary>
	async void NavigateToSMSReminder_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		if (AppConfigMobile.IsSmsApp)
		{
			await Navigation.PushAsync(new SendRemindersView());
		}
		else
		{
			await Navigation.PushAsync(new SmsAppInformation(false));
		}
	}

	async void NavigateToNotifications_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new LastNotificationsView());
	}


	async void NavigateToAppointmentsToDo_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new AppointmentToDoView());
	}

	/// <summary>
	/// Opens the patient list in picker mode; NewAppointmentPatientsCallBack receives the chosen
	/// patient.
	/// </summary>
	async void NavigateToNewAppointment_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		var patientView = new PatientsListView(NewAppointmentPatientsCallBack);
		patientView.SetViewModel(new ViewModels.Patients.PatientsViewModel());

		await Navigation.PushAsync(patientView);
	}

	async void NavigateToNewDocument_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new NewDocumentView(false, null, null, NewDocumentAction.None));
	}

	async void NavigateToDocuments_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		await Navigation.PushAsync(new DocumentsView());
	}

	/// <summary>
	/// Opens a new appointment for the selected patient's id.
	/// </summary>
	async Task NewAppointmentPatientsCallBack(Patient x)
	{
		await Navigation.PushAsync(new NewAppointment(x.Id, true));
	}

	async void NavigateToUpdates_OnTapped(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new NewVersionView(null, null, true));
	}

	async void NavigateToUpload_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		
		await Navigation.PushAsync(new CurrentUploadsView());
	}
	
	async void NavigateToNewNote_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new CreateOrUpdateNoteView());
	}

	async void NavigateToMyNotes_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		
		await Navigation.PushAsync(new NotesListView());
	}

	async void NavigateToSMSAll_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new SmsAllView());
	}

	async void NavigateToSMSLogs_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		
		await Navigation.PushAsync(new SmsLogsView());
	}

	async void NavigateToSMSDay_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		
		await Navigation.PushAsync(new SmsByDayView(SmsType.ByDay));
	}

	async void NavigateToVideos_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		await Navigation.PushAsync(new VideoListView());
	}

	async void NavigateToAppointmentSummaries_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		await Navigation.PushAsync(new SmsSummariesView());
	}

	/// <summary>
	/// The seen flag is saved before navigating, and the item's "new" badge is cleared only once
	/// the push has completed.
	/// </summary>
	async void NavigateToSMS_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		UserSettings.Current.HasSeenNewSmsView = true;
		UserSettings.Current.Save();
		await Navigation.PushAsync(new SmsView());
		SmsItem.IsNew = false;
	}

	async void NavigateToSMSTraces_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new SyncTraceListView());
	}

	async void Logout_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		// Logout is awaited before the login page replaces the navigation root.
		await ViewModels.HomeViewModel.Logout();

		if (Application.Current != null)
			NavigationService.SetMainPage(new LoginView());
	}

	async void Contact_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		MobileUnity.Resolve<ITracker>().Send("Contact", "Contact", "");
		var view = new ContactView();
		view.SetType(ContactType.Contact);
		await Navigation.PushModalAsync(view);
	}

	async void Phone_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		// Stops when the user answers "retour"; the dialer is opened only if the platform supports
		// it.
		if (await DisplayAlert("Appeler le 0199 000 000?", "", "oui", "retour") == false)
			return;

		if (PhoneDialer.Default.IsSupported)
			PhoneDialer.Default.Open("+33199000000");
	}

	async void NavigateToPhoneBook_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);

		await Navigation.PushAsync(new PhoneBookView());
	}

	async void NavigateToQrCodes_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		await Navigation.PushAsync(new QrCodeView());
	}

	async void NavigateToCards_OnTapped(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		
		// The cards page is resolved from the container through its interface rather than
		// constructed here.
		var view = PageUnity.Resolve<ICardsPage>();
		await Navigation.PushAsync(view);
	}
	#endregion
}
