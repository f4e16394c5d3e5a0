/*
 * Shows a caller-supplied view as a modal page below a top bar that has a title and a close
 * button. Bindable properties for the content, bar color, title color and bar visibility are
 * applied to the XAML elements in OnPropertyChanged. A close-button click pops the modal and then
 * raises Closed. Subclasses can override OnClose and show or hide the close button.
 */
using System.Runtime.Versioning;
using Mobile.Core.Views.UserControls;
using LannoTix.Core.Views;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.UserControls;

public partial class PopupPage : ContentPage
{
	/// <summary>
	/// Null by default; once set, the view is placed in row 2 of ContentGrid.
	/// </summary>
	public static readonly BindableProperty PageContentProperty =
		BindableProperty.Create(nameof(PageContent), typeof(View), typeof(PopupPage), null);

	public static readonly BindableProperty BarColorProperty =
		BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(PopupPage), Colors.White);

	public static readonly BindableProperty TitleColorProperty =
		BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(PopupPage), Color.FromArgb("#2196F3"));

	public static readonly BindableProperty HideTopBarProperty =
		BindableProperty.Create(nameof(HideTopBar), typeof(bool), typeof(PopupPage), false);

	/// <summary>
	/// Last view added to ContentGrid, kept so it can be removed when PageContent is replaced.
	/// </summary>
	private View _pageContent;
	/// <summary>
	/// True while OnClose awaits the pop, so extra taps are ignored until the pop finishes.
	/// </summary>
	private bool _isWip = false;

	public PopupPage()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Déclanché lorsque que la popup a été fermé
	/// </summary>
	public event EventHandler Closed;

	protected override void OnPropertyChanged(string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);

		if (propertyName == nameof(PageContent))
		{
			// The old view is removed first so the grid holds one content view in row 2.
			if (_pageContent != null)
				// On enlève l'ancient control
				ContentGrid.Remove(_pageContent);

			Grid.SetRow(PageContent, 2);
			PageContent.BackgroundColor = Colors.White;
			
			ContentGrid.Add(PageContent);
			_pageContent = PageContent;
		}
		else if (propertyName == nameof(BarColor))
			TopBar.BackgroundColor = BarColor;
		else if (propertyName == nameof(HideTopBar))
			TopBar.IsVisible = !HideTopBar;
		else if (propertyName == nameof(TitleColor))
		{
			CloseButton.TextColor = TitleColor;
			PageTitle.TextColor = TitleColor;
		}
	}

	public Color BarColor
	{
		get { return (Color)GetValue(BarColorProperty); }
		set
		{
			if (Equals(BarColor, value)) return;
			SetValue(BarColorProperty, value);
			// With no argument, the caller's member name "BarColor" is passed, which selects the
			// matching branch in OnPropertyChanged.
			OnPropertyChanged();
		}
	}

	public Color TitleColor
	{
		get { return (Color)GetValue(TitleColorProperty); }
		set
		{
			if (Equals(TitleColor, value)) return;
			SetValue(TitleColorProperty, value);
			OnPropertyChanged();
		}
	}

	public View PageContent
	{
		get { return (View)GetValue(PageContentProperty); }
		set
		{
			// Compares with the view already in the grid, not with the stored bindable value.
			if (Equals(_pageContent, value)) return;
			SetValue(PageContentProperty, value);
			OnPropertyChanged();
		}
	}

	public bool HideTopBar
	{
		get { return (bool)GetValue(HideTopBarProperty); }
		set
		{
			if (HideTopBar == value) return;
			SetValue(HideTopBarProperty, value);
			OnPropertyChanged();
		}
	}

	private async void Button_OnClicked(object sender, EventArgs e)
	{
		await OnClose();
	}

	protected virtual async Task OnClose()
	{
		if(_isWip)
			return;
		
		_isWip = true;

		await Navigation.PopModalAsync();

		// Raised only after the pop completes.
		Closed?.Invoke(this, EventArgs.Empty);

		_isWip = false;
	}

	protected void HideCloseButton()
	{
		CloseButton.IsVisible = false;
	}

	protected void ShowCloseButton()
	{
		CloseButton.IsVisible = true;
	}
}
