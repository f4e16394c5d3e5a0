/*
 * Shows a toolbar item whose icon is a font glyph chosen by two bindable properties, Icon and
 * AwesomeStyle. A change to either property runs FontPropertyChanged, which calls SetFont to
 * replace IconImageSource with a new FontImageSource built from the current values of both.
 * Because SetFont reads both properties, changing the style keeps the current icon, and the other
 * way round.
 */
using Mobile.Core.Views.AwesomeV6;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views
{
    public class AwesomeToolbarItemV6 : ToolbarItem
    {
        /// <summary>
        /// The callback also fires when a binding or style calls SetValue directly, not only
        /// through the property setter below.
        /// </summary>
        public static readonly BindableProperty AwesomeStyleProperty =
            BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(AwesomeToolbarItemV6), AwesomeStyleV6.Regular, propertyChanged: FontPropertyChanged);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(AwesomeToolbarItemV6), AwesomeCharV6.THERMOMETER, propertyChanged: FontPropertyChanged);

        /// <summary>
        /// IconImageSource stays unset until Icon or AwesomeStyle changes from its default.
        /// </summary>
        public AwesomeToolbarItemV6()
        {

        }

        /// <summary>
        /// Passing THERMOMETER, the default, triggers no change callback and leaves IconImageSource
        /// unset.
        /// </summary>
        public AwesomeToolbarItemV6(AwesomeCharV6 icon)
        {
            Icon = icon;
        }

        private void SetFont()
        {
            // A new image source is built on every change, with the glyph size fixed at 20.
            IconImageSource = new FontImageSource
            {
                FontFamily = FontHelper.GetFontFile(AwesomeStyle),
                Glyph = AwesomeV6.Icons[Icon].ToString(),
                Size = 20
            };
        }

        /// <summary>
        /// Both properties share this callback. It ignores the old and new values and rebuilds from
        /// the current state.
        /// </summary>
        private static void FontPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((AwesomeToolbarItemV6)bindable).SetFont();
        }

        public AwesomeStyleV6 AwesomeStyle
        {
            get { return (AwesomeStyleV6)GetValue(AwesomeStyleProperty); }
            set
            {
                // An equal value returns early, so IconImageSource is not rebuilt.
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
