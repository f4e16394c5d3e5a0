/*
 * Makes a tappable bordered icon button whose colour, glyph and glyph style are bindable
 * properties forwarded to the inner IconLabel. The forwarding happens in the OnPropertyChanged
 * override. Offset is a plain CLR property that moves the icon sideways. Taps on the gesture
 * recognizer are re-raised as the public Clicked event.
 */
namespace LannoTix.Core.Views.UserControls;

using System;
using Mobile.Core.Views.AwesomeV6;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

public partial class CircleButton : Border
{
    /// <summary>
    /// Backing field for Offset, which is not a bindable property, so bindings cannot target it.
    /// </summary>
    private int _offset;

    /// <summary>
    /// The defaults declared here reach IconLabel only after a value changes, because forwarding
    /// happens only in OnPropertyChanged.
    /// </summary>
    public static readonly BindableProperty ButtonColorProperty =
        BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(CircleButton),
            Color.FromArgb("#2196F3"),
            defaultBindingMode: BindingMode.OneWay);
    public static readonly BindableProperty IconProperty =
        BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(CircleButton),
            AwesomeCharV6.Home,
            defaultBindingMode: BindingMode.OneWay);
    public static readonly BindableProperty AwesomeStyleProperty =
        BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(CircleButton),
            AwesomeStyleV6.Solid,
            defaultBindingMode: BindingMode.OneWay);

    public event EventHandler Clicked;


    public CircleButton()
    {
        InitializeComponent();

        // The radius is fixed at 17 whatever the control's size, so the border is a true circle
        // only when the control is 34 by 34 units.
        StrokeShape = new RoundRectangle { CornerRadius = 17 };
    }
    
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        // Mirroring here, rather than in the setters, also covers values set through bindings or
        // SetValue. Those skip the CLR setters but still raise a change notification under the
        // registered property name.
        if (propertyName == nameof(ButtonColor))
            IconLabel.TextColor = ButtonColor;
        else if (propertyName == nameof(Icon))
            IconLabel.Icon = Icon;
        else if (propertyName == nameof(AwesomeStyle))
            IconLabel.AwesomeStyle = AwesomeStyle;
    }
    
    public int Offset
    {
        get
        {
            return _offset;
        }

        set
        {
            if (_offset == value)
                return;
            
            _offset = value;
            OnPropertyChanged();
            // Only the left margin is set, so a positive offset pushes the icon right; for
            // example, Offset 3 gives Thickness(3, 0, 0, 0).
            IconLabel.Margin = new Thickness(value, 0, 0, 0);
        }
    }

    public AwesomeCharV6 Icon
    {
        get => (AwesomeCharV6) GetValue(IconProperty);

        set
        {
            if (Icon == value)
                return;
            
            SetValue(IconProperty, value);
            OnPropertyChanged();
        }
    }

    public AwesomeStyleV6 AwesomeStyle
    {
        get => (AwesomeStyleV6) GetValue(AwesomeStyleProperty);

        set
        {
            if (AwesomeStyle == value)
                return;
            
            SetValue(AwesomeStyleProperty, value);
            OnPropertyChanged();
        }
    }

    public Color ButtonColor
    {
        get => (Color) GetValue(ButtonColorProperty);

        set
        {
            if (Equals(ButtonColor, value))
                return;
            
            SetValue(ButtonColorProperty, value);
            OnPropertyChanged();
        }
    }
    
    private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        // Forwards the recognizer's sender and args unchanged, so handlers do not receive this
        // control as sender.
        Clicked?.Invoke(sender, e);
    }
}
