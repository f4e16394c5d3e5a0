/*
 * Shows one Font Awesome glyph as a button: setting Icon or AwesomeStyle runs IconChanged, which
 * looks the character up in AwesomeV6.Icons and the font alias in AwesomeV6.FontFamily, then
 * writes both to Text and FontFamily.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Bouton qui affiche une icône : Text et FontFamily suivent Icon et AwesomeStyle. Fond et bord
    /// transparents, sans marge intérieure, pour que seul le glyphe se voie.
    /// </summary>
    public class AwesomeButtonV6 : Button
    {
        /// <summary>
        /// A default value does not fire propertyChanged, so a button with neither property set
        /// shows no glyph until one is assigned.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(AwesomeButtonV6), AwesomeCharV6.THERMOMETER, propertyChanged: IconChanged);

        public static readonly BindableProperty AwesomeStyleProperty =
            BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(AwesomeButtonV6), AwesomeStyleV6.Regular, propertyChanged: IconChanged);

        public AwesomeButtonV6()
        {
            BackgroundColor = Colors.Transparent;
            BorderColor = Colors.Transparent;
            Padding = new Thickness(0);
        }

        public AwesomeCharV6 Icon
        {
            get => (AwesomeCharV6)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public AwesomeStyleV6 AwesomeStyle
        {
            get => (AwesomeStyleV6)GetValue(AwesomeStyleProperty);
            set => SetValue(AwesomeStyleProperty, value);
        }

        /// <summary>
        /// Rewrites both Text and FontFamily on either change, so setting only AwesomeStyle still
        /// refreshes the glyph; an undefined style number makes FontFamily throw.
        /// </summary>
        private static void IconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (AwesomeButtonV6)bindable;
            button.Text = AwesomeV6.Icons[button.Icon].ToString();
            button.FontFamily = AwesomeV6.FontFamily(button.AwesomeStyle);
        }
    }
}
