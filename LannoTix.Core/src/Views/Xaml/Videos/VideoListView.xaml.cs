using LannoTix.Core.ViewModels.Tutorials;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Interfaces;
using Mobile.Core.Helpers;

namespace LannoTix.Core.Views.Xaml.Videos;

/// <summary>
/// Page contenant la liste des vidéos disponibles.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VideoListView : ContentPage
{
	private readonly VideoListViewModel _videoListViewModel;

	private bool _isInitialized;

	/// <summary>
	/// Initialisation d'un objet <see cref="VideoListView"/>.
	/// </summary>
	public VideoListView()
	{
		InitializeComponent();

		// The view model is created by the XAML BindingContext, so it is only available after
		// InitializeComponent has run.
		_videoListViewModel = (BindingContext as VideoListViewModel)!;
	}

	/// <summary>
	/// Chargement des vidéos.
	/// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // OnAppearing runs again each time the page returns to the front, for example after the
        // player is closed, so loading only happens on the first appearance.
        if (!_isInitialized)
        {
			await _videoListViewModel.Initialize(false);
		}

        _isInitialized = true;
	}

	/// <summary>
	/// Lorsque la vidéo est sélectionnée, on lance la page de visualisation.
	/// </summary>
	private async void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Clearing the selection below raises this event again with a null item, which this check
        // ignores; clearing it also lets the same video be tapped again.
        if (e.SelectedItem is not DocumentationArticleApi videoInformations)
        {
            return;
        }

        ((ListView)sender).SelectedItem = null;

		IConnectivityService _connectivityService = MobileUnity.Resolve<IConnectivityService>();

        if (!_connectivityService.IsConnected)
        {
            await DisplayAlert("Hors ligne", "Merci de bien vouloir vous connecter à internet pour visualiser la vidéo.", "Ok");

            return;
        }

        ContentPage videoPlayerView = new PlayerView(videoInformations.Url, videoInformations.Title);

        await Navigation.PushAsync(videoPlayerView);
    }
}
