/*
 * A button that shows one icon glyph and nothing else. Its text is the AwesomeV6.Icons entry for
 * Icon, and its font family is the file FontHelper.GetFontFile returns for AwesomeStyle. Both
 * bindable properties use the same change callback, so a change to either one recomputes both the
 * text and the font.
 */
using LannoTix.Core.Helpers;
using Mobile.Core.Views.AwesomeV6;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views
{
    public class AwesomeButtonV6 : Button
    {
        /// <summary>
        /// The transparent background, transparent border and zero padding mean only the glyph is
        /// drawn.
        /// </summary>
        public AwesomeButtonV6()
        {
            BackgroundColor = Colors.Transparent;
            BorderColor = Colors.Transparent;
            Padding = new Thickness(0);
        }

        public static readonly BindableProperty AwesomeStyleProperty =
            BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(AwesomeButtonV6), AwesomeStyleV6.Regular,propertyChanged:FontPropertyChanged);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(AwesomeButtonV6),AwesomeCharV6.THERMOMETER, propertyChanged: FontPropertyChanged);

        /// <summary>
        /// Runs for either property, so a new style also rewrites Text and a new icon also
        /// reapplies the font.
        /// </summary>
        private static void FontPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((AwesomeButtonV6)bindable).SetFont();
        }

        private void SetFont()
        {
            Text = AwesomeV6.Icons[Icon].ToString();
            FontFamily = FontHelper.GetFontFile(AwesomeStyle);
        }

        public AwesomeStyleV6 AwesomeStyle
        {
            get { return (AwesomeStyleV6)GetValue(AwesomeStyleProperty); }
            set
            {
                // An unchanged value returns early, so the callback and the change notification
                // are not raised again.
                if (AwesomeStyle == value)
                {
                    return;
                }
                SetValue(AwesomeStyleProperty, value);
                OnPropertyChanged(nameof(AwesomeStyle));
            }
        }

        public AwesomeCharV6 Icon
        {
            get { return (AwesomeCharV6)GetValue(IconProperty); }
            set
            {
                if (Icon == value)
                {
                    return;
                }
                SetValue(IconProperty, value);
                OnPropertyChanged(nameof(Icon));
            }
        }
    }
}
