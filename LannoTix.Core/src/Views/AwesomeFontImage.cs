/*
 * Makes a font image source: the glyph is the AwesomeV6.Icons entry for the icon, and the font
 * file comes from the style, which is Regular when omitted.
 */
using Mobile.Core.Views.AwesomeV6;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views
{
    public class AwesomeFontImage : FontImageSource
    {
        public AwesomeFontImage(AwesomeCharV6 icon):this(icon,AwesomeStyleV6.Regular) { }
        public AwesomeFontImage(AwesomeCharV6 icon, AwesomeStyleV6 style)
        {
            FontFamily = FontHelper.GetFontFile(style);
            Glyph = AwesomeV6.Icons[icon].ToString();
        }
    }
}
