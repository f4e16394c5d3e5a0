/*
 * A time-picker control built on a Grid that exposes a two-way bindable Time plus a placeholder
 * text and optional icon. Changes to PlaceholderIcon show or hide the icon and adjust paddings.
 * Focus handlers snapshot Time on focus and raise TimeChanged on unfocus only if the value ended
 * up different.
 */
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

public partial class FrameTimePicker : Grid
{
    public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(FrameTimePicker), defaultBindingMode: BindingMode.TwoWay);
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FrameTimePicker));
    public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(nameof(PlaceholderIcon), typeof(AwesomeCharV6), typeof(FrameTimePicker), AwesomeCharV6.None);
    
    public FrameTimePicker()
    {
        InitializeComponent();
    }

    /// <summary>
    /// With no icon, the icon is hidden and the text gets 10 units on both sides; with an icon, the
    /// icon takes 10 on the left and the text's left padding drops to 5, so the two sit close
    /// together.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        if (propertyName == nameof(PlaceholderIcon))
        {
            if (PlaceholderIcon == AwesomeCharV6.None)
            {
                FrameIcon.IsVisible = false;
                FrameText.Padding = new Thickness(10, 0);
            }
            else
            {
                FrameIcon.IsVisible = true;
                FrameIcon.Icon = PlaceholderIcon;
                FrameIcon.Padding = new Thickness(10, 0, 0, 0);
                FrameText.Padding = new Thickness(5, 0, 10, 0);
            }
        }
        base.OnPropertyChanged(propertyName);
    }

    public TimeSpan Time
    {
        get => (TimeSpan)GetValue(TimeProperty);
        set
        {
            // Setting an equal value returns early, so no change notification is raised.
            if (value == (TimeSpan)GetValue(TimeProperty))
                return;

            SetValue(TimeProperty, value);
            OnPropertyChanged();
        }
    }

    public string Placeholder
    {
        // Interpolation turns an unset (null) value into an empty string, so this getter never
        // returns null.
        get => $"{GetValue(PlaceholderProperty)}";
        set
        {
            if (value == (string)GetValue(PlaceholderProperty))
                return;

            SetValue(PlaceholderProperty, value);
            OnPropertyChanged();
        }
    }

    public AwesomeCharV6 PlaceholderIcon
    {
        get => (AwesomeCharV6?)GetValue(PlaceholderIconProperty) ?? AwesomeCharV6.None;
        set
        {
            if (value == PlaceholderIcon)
                return;

            SetValue(PlaceholderIconProperty, value);
            OnPropertyChanged();
        }
    }

    private TimeSpan _startValue;
    private TimeSpan StartValue
    {
        get => _startValue; set
        {
            if (value == _startValue)
                return;

            _startValue = value;
            OnPropertyChanged();
        }
    }

    public event EventHandler TimeChanged;

    /// <summary>
    /// Compares against the snapshot from focus: focused at 09:00 and left at 09:30 raises
    /// TimeChanged, while changing back to 09:00 before leaving does not.
    /// </summary>
    private void VisualElement_OnUnfocused(object sender, FocusEventArgs e)
    {
        if (StartValue != Time)
        {
            TimeChanged?.Invoke(this, e);
        }
    }

    private void VisualElement_OnFocused(object sender, FocusEventArgs e)
    {
        // Records the value at the start of editing so the unfocus handler can tell whether it
        // changed.
        StartValue = Time;
    }
}
