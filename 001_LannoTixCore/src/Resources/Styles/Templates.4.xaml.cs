using Microsoft.Maui.Controls;

namespace LannoTix.Core.Resources.Styles;

public partial class Templates : ResourceDictionary
{
    public Templates()
    {
        // Loads the XAML-declared templates; without it the dictionary stays empty.
        InitializeComponent();
    }
}
