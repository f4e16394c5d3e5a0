/*
 * Declares the Templates resource dictionary and tags it with its XAML file path,
 * Resources\Styles\Templates.xaml.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace LannoTix.Core.Resources.Styles
{
    [XamlFilePath("Resources\\Styles\\Templates.xaml")]
    public partial class Templates : ResourceDictionary
    {
        public Templates()
        {
        }
    }
}
