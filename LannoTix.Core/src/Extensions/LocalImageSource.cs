/*
 * Loads an embedded resource image by prefixing the file name, so "logo.png" becomes
 * "LannoTix.Core.Images.logo.png".
 */
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Extensions
{
    internal static class LocalImageSource
    {
        private const string ProjectName = "LannoTix.Core.Images.";

        public static ImageSource FromFile(string filename)
        {
            return ImageSource.FromResource(ProjectName + filename);
        }
    }
}
