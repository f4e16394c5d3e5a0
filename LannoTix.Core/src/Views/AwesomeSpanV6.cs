/*
 * A span version of the icon label, for glyphs placed inline in formatted text. An Icon or
 * AwesomeStyle change rewrites the text to that glyph and sets the style's font. An Icons change
 * replaces the text with IntToIcon of the packed value. A Text change only reapplies the font.
 * Whichever of Icon and Icons was set last decides the text. Unlike AwesomeIconsV6, there is no
 * visibility handling here.
 */
using LannoTix.Core.Helpers;
using Mobile.Core.Views.AwesomeV6;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views
{
    public class AwesomeSpanV6 : Span
    {
        public static readonly BindableProperty AwesomeStyleProperty =
            BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(AwesomeSpanV6), AwesomeStyleV6.Regular);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(AwesomeSpanV6),AwesomeCharV6.THERMOMETER);

        public static readonly BindableProperty IconsProperty =
            BindableProperty.Create(nameof(Icons), typeof(int?), typeof(AwesomeSpanV6), null);

        /// <summary>
        /// Setting Text here fires the Text branch as well, so the font ends up set twice to the
        /// same file.
        /// </summary>
        private void SetFont()
        {
            Text = AwesomeV6.Icons[Icon].ToString();
            var fileFont = FontHelper.GetFontFile(AwesomeStyle);
            FontFamily = fileFont;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Changing the style also resets the text to the Icon glyph, which overwrites any text
            // built from Icons.
            if (propertyName == nameof(Icon) || propertyName == nameof(AwesomeStyle))
            {
                SetFont();
            }
            else if (propertyName == nameof(Icons))
            {
                // A null Icons becomes 0 here and is still converted, so clearing Icons does not
                // hide or empty the span by itself.
                var icons = Icons.GetValueOrDefault();
                Text = icons.IntToIcon();
                var fileFont = FontHelper.GetFontFile(AwesomeStyle);
                FontFamily = fileFont;
            }
            else if (propertyName == nameof(Text))
            {
                // Text assigned from outside keeps the icon font of the current style.
                var fileFont = FontHelper.GetFontFile(AwesomeStyle);
                FontFamily = fileFont;
            }
        }

        public AwesomeStyleV6 AwesomeStyle
        {
            get { return (AwesomeStyleV6)GetValue(AwesomeStyleProperty); }
            set
            {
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

        public int? Icons
        {
            get { return (int?)GetValue(IconsProperty); } 
            set
            {
                if (Icons.Equals(value))
                    return;
                SetValue(IconsProperty, value);
                OnPropertyChanged(nameof(Icons));
            }
        }
    }
}
