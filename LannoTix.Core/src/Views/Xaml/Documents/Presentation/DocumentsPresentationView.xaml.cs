/*
 * Runs a modal carousel of slides. Each position change relabels the OK button and fades the page
 * background between per-slide colours. The OK button moves to the next slide. On the last slide
 * it saves the switch state as the hide-slider setting and closes the modal. Each time the page
 * appears, the switch is turned on and the viewing time is saved.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace LannoTix.Core.Views.Xaml.Documents.Presentation;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DocumentsPresentationView
{
    /// <summary>
    /// Background colour per carousel position; GetPositionColor uses key 0 for any position
    /// outside 0 to 3.
    /// </summary>
    private readonly IReadOnlyDictionary<int, Color> _pageColors = new Dictionary<int, Color>
    {
        { 0, Color.FromArgb("#2196F3") },
        { 1, Color.FromArgb("#9C27B0") },        
        { 2, Color.FromArgb("#EF6C00") },
        { 3, Color.FromArgb("#689F38") }        
    };

    public DocumentsPresentationView()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Unless the user turns it off, closing from the last slide stores true in
        // HideDocumentSlider.
        Switch.IsToggled = true;
        UserSettings.Current.LastDocumentSliderView = MobileUnity.Resolve<IDateTimeService>().Now;
        UserSettings.Current.Save();
    }

    private void CarouselViewControl_OnScrolled(object sender, ScrolledEventArgs e)
    {
        if ( e.ScrollY != 0 )
        {
        }
    }

    private void SetButtonText( int newPosition )
    {
        int positionsCount = (CarouselViewControl.ItemsSource as IEnumerable<object>).Count();

        // With four items, position 3 shows "Fermer" and positions 0 to 2 show "Suivant".
        OkButton.Text = newPosition == positionsCount - 1
            ? "Fermer"
            : "Suivant";
    }

    private Color GetPositionColor( int position )
    {
        try
        {
            // A position such as 5 has no key, so the lookup throws and the key 0 colour is
            // returned instead.
            return _pageColors[position];
        }
        catch ( KeyNotFoundException )
        {
            return _pageColors[0];
        }
    }
    
    private Color Transform(double t, Color fromColor, Color toColor )
    {
        // Interpolates each channel linearly: t = 0 gives fromColor, t = 1 gives toColor, and t =
        // 0.5 takes a red of 0 towards 1 to 0.5.
        return Color.FromRgba( fromColor.Red + t * ( toColor.Red - fromColor.Red ),
            fromColor.Green + t * ( toColor.Green - fromColor.Green ),
            fromColor.Blue + t * ( toColor.Blue - fromColor.Blue ), 
            fromColor.Alpha + t * ( toColor.Alpha - fromColor.Alpha ) );
    }

    private async void OkButton_OnClicked( object sender, EventArgs e )
    {
        await AnimationHelper.TapButtonAnimation( sender );
        int positionsCount = (CarouselViewControl.ItemsSource as IEnumerable<object>).Count();

        // The early return keeps the position from moving past the last slide.
        if ( CarouselViewControl.Position == positionsCount - 1 )
        {
            UserSettings.Current.HideDocumentSlider = Switch.IsToggled;
            UserSettings.Current.Save();
            await Navigation.PopModalAsync();
            return;
        }

        // The label is set for the target slide before the position changes; the change also
        // raises OnPositionChanged.
        SetButtonText( CarouselViewControl.Position + 1 );
        CarouselViewControl.Position++;
    }

    private void CarouselViewControl_OnCurrentItemChanged( object sender, CurrentItemChangedEventArgs e )
    {
    }

    private async void CarouselViewControl_OnPositionChanged( object sender, PositionChangedEventArgs e )
    {
        int oldPosition = e.PreviousPosition,
            newPosition = e.CurrentPosition;

        Color oldColor = GetPositionColor( oldPosition ),
            newColor = GetPositionColor( newPosition );
        
        SetButtonText( newPosition );
        // Fades the background from the previous slide's colour to the new one with a duration
        // argument of 1000.
        await AnimationHelper.ColorTo( this, oldColor, newColor, c => BackgroundColor = c, 1000, null );        
    }

    private void CarouselViewControl_OnScrolled( object sender, ItemsViewScrolledEventArgs e )
    {
    }
}
