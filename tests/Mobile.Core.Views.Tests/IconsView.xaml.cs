/*
 * Code-behind of the XAML view holding the icon controls under test.
 */
using Microsoft.Maui.Controls;

namespace Mobile.Core.Tests.Views
{
    public partial class IconsView : ContentView
    {
        public IconsView()
        {
            InitializeComponent();
        }
    }
}
