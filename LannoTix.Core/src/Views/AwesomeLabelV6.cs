/*
 * A label that shows a glyph chosen by Icon in the font of AwesomeStyle. It reacts through an
 * override of OnPropertyChanged rather than through property callbacks. A change to Icon or
 * AwesomeStyle rewrites both Text and FontFamily. A change to Text on its own only reapplies the
 * style's font file, so text set directly, as subclasses do, is still drawn in the icon font.
 */
using LannoTix.Core.Helpers;
using Mobile.Core.Views.AwesomeV6;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views
{
    public class AwesomeLabelV6 : Label
    {
        public static readonly BindableProperty AwesomeStyleProperty =
            BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(AwesomeLabelV6), AwesomeStyleV6.Regular);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(AwesomeLabelV6),AwesomeCharV6.THERMOMETER);

        /// <summary>
        /// Setting Text here also fires the Text branch below. The font is then set once by that
        /// branch and once more here, both times to the same file.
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
            // Icon and style both feed the glyph lookup and the font, so either one needs a full
            // refresh.
            if (propertyName == nameof(Icon) || propertyName == nameof(AwesomeStyle))
            {
                SetFont();
            }
            else if (propertyName == nameof(Text))
            {
                // Keeps arbitrary text in the current style's font without changing the text
                // itself.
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
                // The equality check above stops a repeated value from reaching the override and
                // rebuilding the text.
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
