/*
 * Builds a small round tap target from a filled circle, an icon glyph and a caption label. Three
 * colors are bindable properties, and the OnPropertyChanged override passes their changes on to
 * the child elements. The other settings are plain fields whose setters write straight to the
 * named children. A tap plays a press animation on Container and only then raises Clicked.
 */
using LannoTix.Core.Helpers;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

public partial class SmallActionButton : ContentView
{
    /// <summary>
    /// Defaults to Aqua. A value set through a binding or markup also reaches OnPropertyChanged,
    /// which copies it to Circle.Fill.
    /// </summary>
    public static readonly BindableProperty CircleColorProperty = BindableProperty.Create(nameof(CircleColor),
        typeof(Color), typeof(SmallActionButton), Colors.Aqua, BindingMode.TwoWay);
    
    public static readonly BindableProperty CircleTextColorProperty = BindableProperty.Create(nameof(CircleTextColor),
        typeof(Color), typeof(SmallActionButton), Colors.White, BindingMode.TwoWay);
    
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor),
        typeof(Color), typeof(SmallActionButton), Colors.Black, BindingMode.TwoWay);

    /// <summary>
    /// Raised with the sender passed on from the tap gesture, which is not necessarily this
    /// control.
    /// </summary>
    public event EventHandler Clicked;
    private AwesomeCharV6 _icon;
    private int _radius;
    private Color _color;
    private string _text;
    private AwesomeStyleV6 _awesomeStyle;
    private int _offset;

    public SmallActionButton()
    {
        InitializeComponent();

        // This must follow InitializeComponent because the setter sizes Circle and GridContainer.
        // Since _radius starts at 0, the value 40 passes the equality guard.
        Radius = 40;
    }

    /// <summary>
    /// Chains to the parameterless constructor so the children exist before the Text and Icon
    /// setters write to them.
    /// </summary>
    public SmallActionButton(AwesomeCharV6 faChar, string text) : this()
    {
        Text = text;
        Icon = faChar;
    }

    public Color CircleColor
    {
        get => (Color)GetValue(CircleColorProperty);
        set
        {
            if (Equals(CircleColor, value))
                return;
            SetValue(CircleColorProperty, value);
            OnPropertyChanged();
        }
    }

    public Color CircleTextColor
    {
        get => (Color)GetValue(CircleTextColorProperty);
        set
        {
            if (Equals(CircleTextColor, value))
                return;
            SetValue(CircleTextColorProperty, value);
            OnPropertyChanged();
        }
    }

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set
        {
            if (Equals(TextColor, value))
                return;

            SetValue(TextColorProperty, value);
            OnPropertyChanged();
        }
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        // Each color setter's call supplies its own member name, so it lands on the case that
        // copies the stored color to its child element.
        switch (propertyName)
        {
            case nameof(CircleColor):
                // Color also writes Circle.Fill, so whichever of the two was set last decides the
                // fill.
                Circle.Fill = CircleColor;
                break;
            case nameof(CircleTextColor):
                AwesomeButton.TextColor = CircleTextColor;
                break;
            case nameof(TextColor):
                LabelDescription.TextColor = TextColor;
                break;
        }

        base.OnPropertyChanged(propertyName);
    }

    public AwesomeCharV6 Icon
    {
        get => _icon;
        set
        {
            if (_icon == value)
                return;

            _icon = value;
            OnPropertyChanged();
            AwesomeButton.Icon = value;
        }
    }

    public int Offset
    {
        get => _offset;
        set
        {
            if (_offset == value)
                return;
            
            _offset = value;
            OnPropertyChanged();
            // The icon sits 6 units from the left plus the offset: an Offset of 4 gives a left
            // margin of 10.
            AwesomeButton.Margin = new Thickness(6 + value, 0, 0, 0);
        }
    }

    public AwesomeStyleV6 AwesomeStyle
    {
        get => _awesomeStyle;
        set
        {
            if (_awesomeStyle == value)
                return;

            _awesomeStyle = value;
            OnPropertyChanged();
            AwesomeButton.AwesomeStyle = value;
        }
    }

    public string Text
    {
        get => _text;
        set
        {
            // Uses ordinal comparison. While _text is still null, assigning null returns early and
            // leaves the label untouched.
            if (string.Equals(_text, value, StringComparison.Ordinal))
                return;
            _text = value;
            OnPropertyChanged();
            LabelDescription.Text = value;
        }
    }

    public int Radius
    {
        get => _radius;
        set
        {
            if (_radius == value)
                return;

            _radius = value;
            OnPropertyChanged();
            // Both sides take the value, so the circle stays round and its container matches it.
            Circle.WidthRequest = value;
            Circle.HeightRequest = value;
            GridContainer.WidthRequest = value;
            GridContainer.HeightRequest = value;
        }
    }

    public Color Color
    {
        get => _color;
        set
        {
            if (Equals(_color, value))
                return;
            _color = value;
            OnPropertyChanged();
            Circle.Fill = value;
        }
    }

    private async void ToggleMenu_OnTapped(object sender, EventArgs e)
    {
        // The animation is awaited, so Clicked handlers run only after it completes.
        await AnimationHelper.TapButtonAnimation(Container);
        Clicked?.Invoke(sender, e);
    }
}
