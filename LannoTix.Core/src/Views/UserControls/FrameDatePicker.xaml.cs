/*
 * Date input laid out in a Grid, with an optional leading icon beside the text. Values come in
 * through bindable properties whose CLR setters skip writes that would not change the stored
 * value. A PlaceholderIcon change is caught in the OnPropertyChanged override, which shows or
 * hides FrameIcon and adjusts the paddings. The date-selected handler re-raises the inner picker's
 * event as DateSelected.
 */
using Mobile.Core.Views.AwesomeV6;
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using View = Microsoft.Maui.Controls.View;

namespace LannoTix.Core.Views.UserControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FrameDatePicker : Grid
    {
        public event EventHandler DateSelected;

        public FrameDatePicker()
        {
            // The override only touches named child elements for PlaceholderIcon, so setting
            // DateFormat before InitializeComponent creates them is harmless.
            DateFormat = "dddd d MMMM";
			InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Bindings write through SetValue and skip the CLR setter, but SetValue still raises
            // this method, so the icon layout updates either way.
            if (propertyName == "PlaceholderIcon")
            {
                if (PlaceholderIcon == AwesomeCharV6.None)
                {
                    // With no icon, the text gets 10 units on both sides; with an icon, the icon
                    // keeps 10 on the left and the text gets 5 left and 10 right.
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

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set
            {
                if (DateTime.Equals(Date, value))
                    return;
                SetValue(DateProperty, value);
                OnPropertyChanged();
            }
        }

        public DateTime MaxDate
        {
            get => (DateTime)GetValue(MaxDateProperty);
            set
            {
                if (DateTime.Equals(MaxDate, value))
                    return;
                SetValue(MaxDateProperty, value);
                OnPropertyChanged();
            }
        }

        public string DateFormat
        {
            // Interpolation turns a null stored value into an empty string, so this getter never
            // returns null.
            get => $"{GetValue(DateFormatProperty)}";
            set
            {
                // Ordinal comparison against the null-free getter means assigning null while the
                // value is empty still calls SetValue.
                if (string.Equals(DateFormat, value, StringComparison.Ordinal))
                    return;
                SetValue(DateFormatProperty, value);
                OnPropertyChanged();
            }
        }

        public string Placeholder
        {
            get => $"{GetValue(PlaceholderProperty)}";
            set
            {
                if (string.Equals(Placeholder, value, StringComparison.Ordinal))
                    return;
                SetValue(PlaceholderProperty, value);
                OnPropertyChanged();
            }
        }

        public AwesomeCharV6 PlaceholderIcon
        {
            // Falls back to None when the stored value is null.
            get => (AwesomeCharV6?) GetValue(PlaceholderIconProperty) ?? AwesomeCharV6.None;
            set
            {
                if (PlaceholderIcon == value)
                    return;
                SetValue(PlaceholderIconProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(FrameDatePicker), null, BindingMode.TwoWay);

        /// <summary>
        /// Upper bound defaults to 31 December 2100 unless set.
        /// </summary>
        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(nameof(MaxDate), typeof(DateTime), typeof(FrameDatePicker), new DateTime(2100, 12, 31), BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FrameDatePicker), null, BindingMode.OneWay);

        public static readonly BindableProperty DateFormatProperty = BindableProperty.Create(nameof(DateFormat), typeof(string), typeof(FrameDatePicker), null, BindingMode.OneWay);

        public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(nameof(PlaceholderIcon), typeof(AwesomeCharV6), typeof(FrameDatePicker), AwesomeCharV6.None, BindingMode.OneWay);

        private void DatePicker_OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // Forwards the original sender and arguments, so subscribers see the inner picker as
            // sender.
            DateSelected?.Invoke(sender, e);
        }
    }
}
