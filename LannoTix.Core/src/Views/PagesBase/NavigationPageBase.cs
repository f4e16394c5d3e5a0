/*
 * A navigation page whose two constructors apply the same look: white bar text, a white
 * background, and the bar background color from Theme.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.PagesBase;

public class NavigationPageBase : NavigationPage
{
    public NavigationPageBase()
    {
        BarTextColor = Colors.White;
        Background = Brush.White;
        BarBackgroundColor = Theme.BarBackgroundColor;
    }

    public NavigationPageBase(Page page) : base(page)
    {
        BarTextColor = Colors.White;
        Background = Brush.White;
        BarBackgroundColor = Theme.BarBackgroundColor;
    }
}
