/*
 * Wraps an icon-and-title label in a tappable control whose icon, icon style, title, sizes, color
 * and horizontal alignment can be set from XAML or bindings. Each value is stored in a bindable
 * property, and the OnPropertyChanged override copies the changed value onto the inner LabelIcon,
 * so the label is updated only through that override. StyleButton is a plain flag that, when
 * turned on, gives the control itself a fixed compact button look. Clicks on the inner element are
 * passed on as the Tapped event.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Views;

namespace LannoTix.Core.Views.UserControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ButtonIcon
{
    /// <summary>
    /// Backing field for StyleButton. It has no BindableProperty, so it cannot be set through a
    /// binding, and it starts as false.
    /// </summary>
    private bool _styleButton;

    public static readonly BindableProperty AwesomeStyleProperty =
        BindableProperty.Create(
            propertyName: "AwesomeStyle",
            returnType: typeof(AwesomeStyleV6),
            declaringType: typeof(ButtonIcon),
            defaultValue: AwesomeStyleV6.Brands);

    /// <summary>
    /// Drives only LabelIcon's HorizontalOptions, which places the icon-and-title block within the
    /// control's width; the default is Center.
    /// </summary>
    public static readonly BindableProperty ContentAlignementProperty =
        BindableProperty.Create(
            propertyName: "ContentAlignement",
            returnType: typeof(LayoutOptions),
            declaringType: typeof(ButtonIcon),
            defaultValue: LayoutOptions.Center);

    public static readonly BindableProperty IconProperty =
        BindableProperty.Create(
            propertyName: "Icon",
            returnType: typeof(AwesomeCharV6),
            declaringType: typeof(ButtonIcon),
            defaultValue: AwesomeCharV6.Calendar);

    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(
            propertyName: "Title",
            returnType: typeof(string),
            declaringType: typeof(ButtonIcon),
            defaultValue: default(string));

    /// <summary>
    /// The icon defaults to 20 and the title (below) to 18. Like every default here, these values
    /// reach LabelIcon only after the property actually changes.
    /// </summary>
    public static readonly BindableProperty IconSizeProperty =
        BindableProperty.Create(
            propertyName: "IconSize",
            returnType: typeof(double),
            declaringType: typeof(ButtonIcon),
            defaultValue: 20.0);

    public static readonly BindableProperty TitleSizeProperty =
        BindableProperty.Create(
            propertyName: "TitleSize",
            returnType: typeof(double),
            declaringType: typeof(ButtonIcon),
            defaultValue: 18.0);

    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(
            propertyName: "TextColor",
            returnType: typeof(Color),
            declaringType: typeof(ButtonIcon),
            defaultValue: Colors.White);

    /// <summary>
    /// Raised with the sender and arguments of the inner element's click, so subscribers receive
    /// that element as sender rather than this control.
    /// </summary>
    public event EventHandler? Tapped;

    public ButtonIcon()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Forwards one changed value to LabelIcon, matched by property name. The string literals must
    /// equal the names registered above, or the value is stored but never shown. Defaults never
    /// pass through here because nothing changes for them, so LabelIcon keeps its own values until
    /// a property is set. Each branch returns because a call carries only one name.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == "Icon")
        {
            LabelIcon.Icon = Icon;
            return;
        }

        if (propertyName == "AwesomeStyle")
        {
            LabelIcon.AwesomeStyle = AwesomeStyle;
            return;
        }

        if (propertyName == "Title")
        {
            LabelIcon.Title = Title;
            return;
        }

        if (propertyName == "IconSize")
        {
            LabelIcon.IconSize = IconSize;
            return;
        }

        if (propertyName == "TitleSize")
        {
            LabelIcon.TitleSize = TitleSize;
            return;
        }

        if (propertyName == "TextColor")
        {
            LabelIcon.TextColor = TextColor;
            return;
        }

        if (propertyName == "ContentAlignement")
        {
            // Maps to the label's horizontal placement, not to the alignment of its text.
            LabelIcon.HorizontalOptions = ContentAlignement;
            return;
        }
    }

    /// <summary>
    /// Like the wrappers below, this setter skips equal values, stores the new one through
    /// SetValue, and then raises a notification named after the property through the caller member
    /// name, which reaches the override above.
    /// </summary>
    public LayoutOptions ContentAlignement
    {
        get => (LayoutOptions)GetValue(ContentAlignementProperty);
        set
        {
            if (ContentAlignement == value)
                return;

            SetValue(ContentAlignementProperty, value);
            OnPropertyChanged();
        }
    }

    public AwesomeStyleV6 AwesomeStyle
    {
        get => (AwesomeStyleV6)GetValue(AwesomeStyleProperty);
        set
        {
            if (AwesomeStyle == value)
                return;

            SetValue(AwesomeStyleProperty, value);
            OnPropertyChanged();
        }
    }

    public AwesomeCharV6 Icon
    {
        get => (AwesomeCharV6)GetValue(IconProperty);
        set
        {
            if (Icon == value)
                return;

            SetValue(IconProperty, value);
            OnPropertyChanged();
        }
    }

    public string? Title
    {
        get => (string?)GetValue(TitleProperty);
        set
        {
            // With ordinal comparison, null and an empty string count as different, so switching
            // between them still updates the label.
            if (string.Equals(Title, value, StringComparison.Ordinal))
                return;

            SetValue(TitleProperty, value);
            OnPropertyChanged();
        }
    }
    
    public double IconSize
    {
        get => (double)GetValue(IconSizeProperty);
        set
        {
            if (IconSize == value)
                return;

            SetValue(IconSizeProperty, value);
            OnPropertyChanged();
        }
    }

    public double TitleSize
    {
        get => (double)GetValue(TitleSizeProperty);
        set
        {
            if (TitleSize == value)
                return;

            SetValue(TitleSizeProperty, value);
            OnPropertyChanged();
        }
    }

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set
        {
            // The static Equals copes with a null current or new color without throwing.
            if (Equals(TextColor, value))
                return;

            SetValue(TextColorProperty, value);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Setting this to true applies a fixed look once: the dark primary background, a height of 32,
    /// vertical padding of 4, corners of radius 3 and a margin of 4. Setting it back to false
    /// changes only the flag and leaves those values in place.
    /// </summary>
    public bool StyleButton
    {
        get => _styleButton;
        set
        {
            if (_styleButton == value) return;
            _styleButton = value;
            OnPropertyChanged();

            if (value)
            {
                BackgroundColor = Theme.PrimaryDark;
                HeightRequest = 32;
                Padding = new Thickness(0, 4);
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(3) };
                Margin = new Thickness(4);
            }
        }
    }
    
    /// <summary>
    /// Passes the original sender and arguments straight to Tapped subscribers, and does nothing
    /// when none are attached.
    /// </summary>
    private void ViewDocumentsButton_OnClicked(object sender, EventArgs e)
    {
        Tapped?.Invoke(sender, e);
    }
}
