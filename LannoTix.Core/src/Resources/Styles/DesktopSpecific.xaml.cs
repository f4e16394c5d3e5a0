/*
 * Code-behind for a XAML resource dictionary that loads its entries when constructed.
 */
using Microsoft.Maui.Controls.Shapes;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Views.MarkupExtensions;

namespace LannoTix.Core.Resources.Styles;

public partial class DesktopSpecific : ResourceDictionary
{
    public DesktopSpecific()
    {
        // Without this call the dictionary stays empty of its XAML-defined entries.
        InitializeComponent();
    }
}
