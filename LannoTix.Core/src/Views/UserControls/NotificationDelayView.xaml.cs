/*
 * Lets the user pick a NotificationDelay with a slider and shows a French label for the chosen
 * value. The bindable Delay property and the slider are kept in step both ways. Setting Delay
 * moves the slider and relabels it through OnPropertyChanged. Dragging the slider rounds to a
 * whole step, writes Delay and relabels.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Interfaces;

namespace LannoTix.Core.Views.UserControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NotificationDelayView : Grid
{
    /// <summary>
    /// Two-way by default, so a slider change flows back to the bound source; it starts at NoDelay.
    /// </summary>
    public static readonly BindableProperty DelayProperty = BindableProperty.Create(
        nameof(Delay),
        typeof(NotificationDelay),
        typeof(NotificationDelayView),
        defaultBindingMode: BindingMode.TwoWay,
        defaultValue: NotificationDelay.NoDelay);

    public NotificationDelayView()
    {
        InitializeComponent();
    }

    public NotificationDelay Delay
    {
        get => (NotificationDelay)GetValue(DelayProperty);
        set
        {
            // Equal values return early, so no change notification is raised for them.
            if (Delay == value)
                return;
            
            SetValue(DelayProperty, value);
            OnPropertyChanged(nameof(Delay));
        }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        if (propertyName == nameof(Delay))
        {
            SetDelayName(true);
        }
        
        base.OnPropertyChanged(propertyName);
    }

    private void SetDelayName(bool setSlider)
    {
        if (setSlider)
        {
            Slider.Value = (int)Delay;
        }
        
        // A value with no case here leaves the previous label text in place.
        switch (Delay)
        {
            case NotificationDelay.NoDelay:
                TextDelay.Text = "Aucun";
            break;
            case NotificationDelay.Hour1:
                TextDelay.Text = "1 heure";
            break;
            case NotificationDelay.Hour2:
                TextDelay.Text = "2 heures";
            break;
            case NotificationDelay.Hour4:
                TextDelay.Text = "4 heures";
            break;
            case NotificationDelay.Hour8:
                TextDelay.Text = "8 heures";
            break;
            case NotificationDelay.Day1:
                TextDelay.Text = "24 heures";
            break;
        }
    }

    private void Slider_OnValueChanged(object sender, ValueChangedEventArgs e)
    {
        // Snaps the raw slider position to the nearest integer, e.g. 2.6 gives 3, and Delay
        // becomes the member whose value is 3; Math.Round sends a midpoint such as 2.5 to the even
        // 2.
        var step = (int)(Math.Round(e.NewValue / 1) * 1);
        if (step == (int)Delay)
            return;

        Slider.Value = step;
        Delay = (NotificationDelay)step;
        SetDelayName(false);
    }
}
