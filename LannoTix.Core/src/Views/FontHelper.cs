/*
 * Translates a Font Awesome 6 style value into a font file base name, e.g. Sharp_Solid gives
 * "fa-sharp-solid".
 */
using Mobile.Core.Views.AwesomeV6;
using System;

namespace LannoTix.Core.Views
{
    public static class FontHelper
    {
        /// <summary>
        /// The returned name has no path or extension, and Sharp styles put "sharp-" before the
        /// weight.
        /// </summary>
        public static string GetFontFile(AwesomeStyleV6 awesomeStyle)
        {
            switch (awesomeStyle)
            {
                case AwesomeStyleV6.Brands:
                    return "fa-brands";
                case AwesomeStyleV6.Light:
                    return "fa-light";
                case AwesomeStyleV6.Regular:
                    return "fa-regular";
                case AwesomeStyleV6.Solid:
                    return "fa-solid";
                case AwesomeStyleV6.Thin:
                    return "fa-thin";
                case AwesomeStyleV6.Sharp_Light:
                    return "fa-sharp-light";
                case AwesomeStyleV6.Sharp_Regular:
                    return "fa-sharp-regular";
                case AwesomeStyleV6.Sharp_Solid:
                    return "fa-sharp-solid";
                case AwesomeStyleV6.Sharp_Thin:
                    return "fa-sharp-thin";
            }

            // A style with no case above, such as an unlisted cast integer, throws here instead of
            // yielding null or an empty name.
            throw new ArgumentOutOfRangeException();
        }
    }
}
