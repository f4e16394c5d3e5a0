/*
 * Builds a popup page with a three-column header above its content: a close button on the left
 * that pops the modal, the title label in the middle and an optional action button on the right.
 * Subclasses set HeaderBackground, HeaderForeground and PopupTitle, then call SetContent, which
 * builds the header through GetHeader and puts the content in a padded ScrollView below it. Colors
 * and title are copied into the header controls when GetHeader runs, and later property changes
 * are not pushed to them here. SetActionButton works before or after the header exists, because
 * the button and its margin are kept in fields that GetHeader reads.
 */
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.PagesBase;

public class ActionPopupPage : ContentPage
{
    private Grid _header;
    private Color _headerBackground;
    private Color _headerForeground;
    private string _popupTitle;
    private Button _actionButton;
    private int _marginRight;
    protected Label TitleLabel;

    public ActionPopupPage()
    {
        // The base constructor runs before a subclass constructor body, so a subclass can still
        // replace this white default before calling SetContent.
        HeaderForeground = Colors.White;
    }


    protected void SetContent(View content)
    {
        var header = GetHeader();

        var grid = new StackLayout();
        grid.Children.Add(header);
        grid.Children.Add(new ScrollView
        {
            Padding = new Thickness(10, 0),
            Content = content
        });
        Content = grid;

        // The returned task is not awaited, so SetContent returns before an overriding animation
        // finishes.
        AnimateInAsync();
    }

    protected Color HeaderBackground
    {
        get => _headerBackground;
        set
        {
            if (Equals(_headerBackground, value))
                return;
            _headerBackground = value;
            OnPropertyChanged();
        }
    }

    protected Color HeaderForeground
    {
        get => _headerForeground;
        set
        {
            if (Equals(_headerForeground, value))
                return;
            _headerForeground = value;
            OnPropertyChanged();
        }
    }

    protected string PopupTitle
    {
        get => _popupTitle;
        set
        {
            if (string.Equals(_popupTitle, value, StringComparison.Ordinal))
                return;
            _popupTitle = value;
            OnPropertyChanged();
        }
    }

    protected void SetActionButton(Button button, int marginRight = 0)
    {
        // The margin is stored even without a header, so a later GetHeader call can apply it.
        _marginRight = marginRight;
        if (_header != null)
        {
            // Removes the previous button first, so only one button sits in column 2.
            RemoveActionButton();
            // A zero or negative margin leaves the button's own margin unchanged.
            if (marginRight > 0)
            {
                button.Margin = new Thickness(0, 0, marginRight, 0);
            }

            _header.Add(button, 2, 0);
        }

        _actionButton = button;
    }

    protected void RemoveActionButton()
    {
        if (_actionButton != null)
        {
            // Only the header child is removed and _actionButton keeps its reference, so a later
            // GetHeader call adds that button again.
            _header.Children.Remove(_actionButton);
        }
    }

    protected Grid GetHeader()
    {
        // Each call creates a new Grid and replaces _header. On iOS it adds 20 units of top
        // padding.
        _header = new Grid()
        {
            BackgroundColor = HeaderBackground,
            Padding = Device.RuntimePlatform == "iOS" ? new Thickness(0, 20, 0, 0) : new Thickness(0, 0, 0, 0)
        };
        _header.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
        _header.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
        _header.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
        
        var closeButton = new AwesomeButtonV6()
        {
            Icon = AwesomeCharV6.TimesCircle,
            TextColor = HeaderForeground
        };
        closeButton.Clicked += (s, e) => Navigation.PopModalAsync();

        // With no column given, the close button goes to column 0, row 0.
        _header.Add(closeButton);

        if (_actionButton != null)
        {
            if (_marginRight > 0)
            {
                _actionButton.Margin = new Thickness(0, 0, _marginRight, 0);
            }

            _header.Add(_actionButton, 2, 0);
        }


        TitleLabel = new Label()
        {
            Text = PopupTitle,
            TextColor = HeaderForeground,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        _header.Add(TitleLabel, 1, 0);

        return _header;
    }

    public virtual Task AnimateInAsync()
    {
        return Task.FromResult(default(object));
    }
}
