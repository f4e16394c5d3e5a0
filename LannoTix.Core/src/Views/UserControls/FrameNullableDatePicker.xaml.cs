/*
 * A MAUI Grid-based control holds a nullable date, a maximum date, placeholder text, a display
 * format and an icon as bindable properties, and passes date changes out through the DateSelected
 * event. Each CLR setter returns early on an equal value, otherwise stores the value with SetValue
 * and raises OnPropertyChanged. The override of OnPropertyChanged reacts to icon changes by
 * showing or hiding the icon element and adjusting paddings.
 */
using System.Runtime.CompilerServices;

namespace LannoTix.Core.Views.UserControls;

public partial class FrameNullableDatePicker : Grid
{
    /// <summary>
    /// Binds two-way by default so a picked date flows back to the bound source; null means no date
    /// chosen.
    /// </summary>
    public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(FrameNullableDatePicker), null, BindingMode.TwoWay);
    /// <summary>
    /// The default upper bound is 31 December 2100.
    /// </summary>
    public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(nameof(MaxDate), typeof(DateTime), typeof(FrameNullableDatePicker), new DateTime(2100, 12, 31), BindingMode.OneWay);
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FrameNullableDatePicker), null, BindingMode.OneWay);
    public static readonly BindableProperty DateFormatProperty = BindableProperty.Create(nameof(DateFormat), typeof(string), typeof(FrameNullableDatePicker), null, BindingMode.OneWay);
    public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(nameof(PlaceholderIcon), typeof(Mobile.Core.Views.AwesomeV6.AwesomeCharV6), typeof(FrameNullableDatePicker), Mobile.Core.Views.AwesomeV6.AwesomeCharV6.Calendar, BindingMode.OneWay);

    public event EventHandler<DateTime?>? DateSelected;

    public FrameNullableDatePicker()
    {
        // The pattern gives the weekday name, the day without a leading zero and the full month
        // name, e.g. "Monday 3 March", with names taken from the current culture.
        DateFormat = "dddd d MMMM";
        InitializeComponent();
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        if (propertyName == nameof(PlaceholderIcon))
        {
            // Calendar is also the default icon; choosing it hides the separate icon element and
            // gives the text an even 10-unit horizontal padding.
            if (PlaceholderIcon == Mobile.Core.Views.AwesomeV6.AwesomeCharV6.Calendar)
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
        // Runs for every property, so normal change notification still happens after the icon
        // handling.
        base.OnPropertyChanged(propertyName);
    }

    public DateTime? Date
    {
        get { return (DateTime?)GetValue(DateProperty); }
        set
        {
            if (Date == value)
                return;

            SetValue(DateProperty, value);
            OnPropertyChanged();
        }
    }

    public DateTime MaxDate
    {
        get { return (DateTime)GetValue(MaxDateProperty); }
        set
        {
            if (MaxDate == value)
                return;

            SetValue(MaxDateProperty, value);
            OnPropertyChanged();
        }
    }

    public string DateFormat
    {
        // Interpolation turns a null stored value into an empty string, so this getter never
        // returns null.
        get { return $"{GetValue(DateFormatProperty)}"; }
        set
        {
            if (DateFormat == value)
                return;

            SetValue(DateFormatProperty, value);
            OnPropertyChanged();
        }
    }

    public string Placeholder
    {
        get { return $"{GetValue(PlaceholderProperty)}"; }
        set
        {
            if (Placeholder == value)
                return;

            SetValue(PlaceholderProperty, value);
            OnPropertyChanged();
        }
    }

    public Mobile.Core.Views.AwesomeV6.AwesomeCharV6 PlaceholderIcon
    {
        // Falls back to Calendar when the stored value is null.
        get { return (Mobile.Core.Views.AwesomeV6.AwesomeCharV6?)GetValue(PlaceholderIconProperty) ?? Mobile.Core.Views.AwesomeV6.AwesomeCharV6.Calendar; }
        set
        {
            if (PlaceholderIcon == value)
                return;

            SetValue(PlaceholderIconProperty, value);
            OnPropertyChanged();
        }
    }

    private void NullableDatePicker_OnDateChanged(object? sender, DateTime? e)
    {
        // Forwards the sender it received rather than this control.
        DateSelected?.Invoke(sender, e);
    }
}
