// Stand-in for CommunityToolkit.Maui's ColorConversionExtensions (package CommunityToolkit.Maui, not served here):
// the three component setters the TextColorTo animation code calls.
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ColorConversionExtensions
    {
        public static Color WithRed(this Color baseColor, double newR) =>
            new Color((float)newR, baseColor.Green, baseColor.Blue, baseColor.Alpha);

        public static Color WithGreen(this Color baseColor, double newG) =>
            new Color(baseColor.Red, (float)newG, baseColor.Blue, baseColor.Alpha);

        public static Color WithBlue(this Color baseColor, double newB) =>
            new Color(baseColor.Red, baseColor.Green, (float)newB, baseColor.Alpha);
    }
}
