using System;

namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Accès aux glyphes Font Awesome 6 et aux polices de leurs styles.
    /// </summary>
    public static class AwesomeV6
    {
        public static AwesomeV6IconMap Icons { get; } = new AwesomeV6IconMap();

        public static readonly AwesomeCharV6 Icon_triangle_exclamation = AwesomeCharV6.TriangleExclamation;

        /// <summary>
        /// Alias de la police d'un style, tel que l'application l'enregistre (fonts.AddFont).
        /// </summary>
        internal static string FontFamily(AwesomeStyleV6 style) => style switch
        {
            AwesomeStyleV6.Brands => "fa-brands",
            AwesomeStyleV6.Regular => "fa-regular",
            AwesomeStyleV6.Solid => "fa-solid",
            AwesomeStyleV6.Light => "fa-light",
            AwesomeStyleV6.Thin => "fa-thin",
            AwesomeStyleV6.Sharp_Solid => "fa-sharp-solid",
            AwesomeStyleV6.Sharp_Regular => "fa-sharp-regular",
            AwesomeStyleV6.Sharp_Light => "fa-sharp-light",
            AwesomeStyleV6.Sharp_Thin => "fa-sharp-thin",
            _ => throw new ArgumentOutOfRangeException(nameof(style))
        };
    }
}
