/*
 * Resource dictionary filled from its companion XAML markup when constructed.
 */
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Resources.Styles
{
    public partial class IosSpecific : ResourceDictionary
    {
        public IosSpecific()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();

        }
    }
}
