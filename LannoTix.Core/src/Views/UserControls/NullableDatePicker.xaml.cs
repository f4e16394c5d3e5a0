/*
 * Lets a date be left empty: with no date a placeholder Entry is shown, and with one a DatePicker
 * and a close button replace it. NullableDate holds the bindable value, and its change callback
 * switches which controls are visible. Focusing the Entry opens the picker and fills in the
 * current time when the date is empty. Picker date changes are copied back into NullableDate, and
 * the close button clears it.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;

namespace LannoTix.Core.Views.UserControls;

public partial class NullableDatePicker : ContentView
{
    public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(
        nameof(NullableDate),
        typeof(DateTime?),
        typeof(NullableDatePicker),
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: NullableDatePropertyChanged
    );

    /// <summary>
    /// Runs on every value change, including those from bindings, so visibility follows the bound
    /// date.
    /// </summary>
    private static void NullableDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var dat = newValue as DateTime?;
        ((NullableDatePicker)bindable).UpdateDate(dat);
    }

    public event EventHandler<DateTime?> DateChanged;

    public DateTime? NullableDate
    {
        get => (DateTime?)GetValue(NullableDateProperty);
        set
        {
            // Equal values, including two nulls, return early.
            if (DateTime.Equals(NullableDate, value))
                return;
            SetValue(NullableDateProperty, value);
            OnPropertyChanged(nameof(NullableDate));
        }
    }

    private void UpdateDate(DateTime? date)
    {
       // default(DateTime) counts as no date, the same as null.
       if (date != null && date != default(DateTime))
       {
           Entry.IsVisible = false;
           DatePickerItem.IsVisible = true;
           DatePickerItem.Date = date.Value;
           CloseButton.IsVisible = true;
       }
       else
       {
           Entry.IsVisible = true;
           DatePickerItem.IsVisible = false;
           CloseButton.IsVisible = false;
       }
    }

    public NullableDatePicker()
    {
        InitializeComponent();

        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            Entry.HeightRequest = 40;
        }
    }

    private bool _maxDateToday;
    public bool IsMaxDateToday
    {
        get => _maxDateToday;
        set
        {
            if (_maxDateToday == value)
                return;

            _maxDateToday = value;
            OnPropertyChanged(nameof(IsMaxDateToday));

            if (value)
            {
                // The limit is the moment this is set to true; setting it back to false leaves
                // that limit on the picker.
                DatePickerItem.MaximumDate = DateTime.Now;
            }
        }
    }
    
    private Color _textColor;
    public Color TextColor
    {
        get => _textColor;
        set
        {
            if (Equals(_textColor, value))
                return;
            
            _textColor = value;
            OnPropertyChanged(nameof(TextColor));

            // Only the picker and the close button take the color; the Entry keeps its own.
            DatePickerItem.TextColor = value;
            CloseButton.TextColor = value;
        }
    }

    private void Entry_OnFocused(object sender, FocusEventArgs e)
    {
        OpenDatePicker();
    }

    public void OpenDatePicker()
    {
        Entry.IsVisible = false;
        DatePickerItem.IsVisible = true;

        // The focus and fill-in are queued on the main thread rather than run inline. An empty
        // date becomes DateTime.Now, which through the change callback hides the Entry and shows
        // the close button, and DateChanged reports the new date.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            DatePickerItem.Focus();

            if (NullableDate == null || NullableDate == default(DateTime))
            {
                NullableDate = DateTime.Now;
                DateChanged?.Invoke(this, NullableDate);
            }
        });
    }

    private void DatePicker_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Copies every Date change on the picker, not only user selections, back into
        // NullableDate.
        if (e.PropertyName == nameof(DatePickerItem.Date))
        {
            NullableDate = DatePickerItem.Date;
        }
    }

    private void DatePickerItem_OnDateSelected(object sender, DateChangedEventArgs e)
    {
        // Reports with the picker as sender, while the other DateChanged calls pass this control
        // or the button.
        DateChanged?.Invoke(sender, e.NewDate);
    }

    private void CloseButton_OnClicked(object sender, EventArgs e)
    {
        NullableDate = null;
        DateChanged?.Invoke(sender, null);
    }
}
