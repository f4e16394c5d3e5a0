/*
 * Vertical stack layout whose child views are declared in XAML.
 */
using Microsoft.Maui.Controls;
namespace LannoTix.Core.Views.Xaml.Prescribers
{
    public partial class PrescriberEditPanel : Microsoft.Maui.Controls.VerticalStackLayout
    {
        public PrescriberEditPanel()
        {
            // Loads the XAML-declared children; skipping it leaves the panel empty.
            InitializeComponent();
        }
    }
}
