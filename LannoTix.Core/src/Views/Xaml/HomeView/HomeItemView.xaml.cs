/*
 * A home-screen tile laid out as a grid, showing a text label, an icon, an optional second icon
 * and a notification badge. Each property setter returns early on an equal value, then stores the
 * value, raises a change notification and pushes the value to the matching child element.
 * OnPropertyChanged catches ItemCount and IsNew changes and redraws the badge. When IsNew is true
 * the badge shows a fixed word; otherwise it shows the count, or nothing at zero. Taps from the
 * gesture handler are passed on through Tapped.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Helpers;
using LannoTix.Core.Views.UserControls;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;

namespace LannoTix.Core.Views.Xaml.HomeView;

public partial class HomeItemView : Grid
{
    /// <summary>
    /// Raised with the gesture recognizer's sender and arguments, not with this view as sender.
    /// </summary>
    public event EventHandler? Tapped;
    
    string _text;
    AwesomeCharV6 _icon;
    AwesomeCharV6 _icon2;
    AwesomeStyleV6 _awesomeStyle;
    AwesomeStyleV6 _awesomeStyle2;
    /// <summary>
    /// Stays null until Icon2, AwesomeStyle2 or FontSize2 is first set; BuildAwesomeLabel2 creates
    /// it on demand.
    /// </summary>
    AwesomeLabelV6 _awesomeLabel2;
    double _fontSize2;
    public static readonly BindableProperty ItemCountProperty = BindableProperty.Create(nameof(ItemCount), typeof(int), typeof(HomeItemView), 0);
    public static readonly BindableProperty IsNewProperty = BindableProperty.Create(nameof(IsNew), typeof(bool), typeof(HomeItemView), false);

    public HomeItemView()
    {
        InitializeComponent();

        // The badge's corner radius depends on the platform: 9 on iOS, 14 everywhere else.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            NotificationFrame.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(9) };
        }
        else
        {
            NotificationFrame.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(14) };
        }

        BackgroundColor = Theme.PrimaryDark;
        // ItemCount is still at its default of 0 here, so this starts the badge empty and
        // transparent.
        SetNotification();
    }

    Color _textColor;
    public Color TextColor
    {
        get => _textColor;
        set
        {
            if (Equals(_textColor, value)) return;
            _textColor = value;
            OnPropertyChanged();
            Label.TextColor = value;
            AwesomeLabelV6.TextColor = value;
            // A null check is needed because the second label exists only once one of the
            // second-icon properties has been set.
            if (_awesomeLabel2 is not null) _awesomeLabel2.TextColor = value;
        }
    }

    public int ItemCount
    {
        get => (int)GetValue(ItemCountProperty);
        set
        {
            if(ItemCount == value) return;
            SetValue(ItemCountProperty, value);
            OnPropertyChanged();
        }
    }

    public bool IsNew
    {
        get => (bool)GetValue(IsNewProperty);
        set
        {
            if(IsNew == value) return;
            SetValue(IsNewProperty, value);
            OnPropertyChanged();
        }
    }

    public string Text
    {
        get => _text;
        set
        {
            if(string.Equals(_text, value, StringComparison.Ordinal)) return;
            _text = value;
            OnPropertyChanged();
            Label.Text = value;
        }
    }

    public AwesomeCharV6 Icon
    {
        get => _icon;
        set
        {
            if(_icon == value) return;
            _icon = value;
            OnPropertyChanged();
            AwesomeLabelV6.Icon = value;
        }
    }

    public AwesomeCharV6 Icon2
    {
        get => _icon2;
        set
        {
            if(_icon2 == value) return;
            _icon2 = value;
            OnPropertyChanged();
            // Must run before the assignment below, because the label may not exist yet.
            BuildAwesomeLabel2();
            _awesomeLabel2.Icon = value;
        }
    }

    void BuildAwesomeLabel2()
    {
        // Returns early after the first call, so the label is added to AwesomePanel only once; a
        // new label starts at size 60, Solid style and white text.
        if (_awesomeLabel2 is not null) return;
        _awesomeLabel2 = new AwesomeLabelV6
        {
            FontSize = 60, 
            AwesomeStyle = AwesomeStyleV6.Solid, 
            HorizontalOptions = LayoutOptions.Center, 
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        AwesomePanel.Add(_awesomeLabel2);
    }

    public AwesomeStyleV6 AwesomeStyle
    {
        get => _awesomeStyle;
        set
        {
            if(_awesomeStyle == value) return;
            _awesomeStyle = value;
            OnPropertyChanged();
            AwesomeLabelV6.AwesomeStyle = value;
        }
    }
    public AwesomeStyleV6 AwesomeStyle2
    {
        get => _awesomeStyle2;
        set
        {
            if(_awesomeStyle2 == value) return;
            _awesomeStyle2 = value;
            OnPropertyChanged();
            BuildAwesomeLabel2();
            _awesomeLabel2.AwesomeStyle = value;
        }
    }

    public double FontSize2
    {
        get => _fontSize2;
        set
        {
            if(_fontSize2 == value) return;
            _fontSize2 = value;
            OnPropertyChanged();
            BuildAwesomeLabel2();
            _awesomeLabel2.FontSize = value;
        }
    }
    
    void TapGestureRecognizer_OnTapped(object? sender, EventArgs e)
    {
        Tapped?.Invoke(sender, e);
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        switch (propertyName)
        {
            // SetNotification does not read IsNew, so a count change while IsNew is true replaces
            // the badge word with the count, or clears it.
            case nameof(ItemCount):
                SetNotification();
                break;

            case nameof(IsNew):
                SetIsNew();
                break;
        }

        // The base call still raises PropertyChanged for bindings after the badge has been
        // updated.
        base.OnPropertyChanged(propertyName);
    }

    void SetNotification()
    {
        // A count of zero hides the badge by clearing its text and making its background
        // transparent. Any other value, negatives included, shows the number on red, e.g. 3 gives
        // "3".
        if (ItemCount == 0)
        {
            NotificationLabel.Text = null;
            NotificationFrame.BackgroundColor = Colors.Transparent;
        }
        else
        {
            NotificationLabel.Text = ItemCount.ToString();
            NotificationFrame.BackgroundColor = MaterialHelper.EnumToColor(MaterialColorEnum.Red);
        }
    }

    void SetIsNew()
    {
        // Example: with ItemCount 3, setting IsNew to true shows the word; setting it back to
        // false goes to SetNotification, which shows "3" again.
        if (IsNew)
        {
            NotificationLabel.Text = "Nouveau";
            NotificationFrame.BackgroundColor = MaterialHelper.EnumToColor(MaterialColorEnum.Red);
        }

        else
        {
            SetNotification();
        }
    }
}
