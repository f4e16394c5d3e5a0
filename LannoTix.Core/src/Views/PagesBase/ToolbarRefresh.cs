/*
 * A primary toolbar item with the ArrowsRotate icon that, when clicked, awaits Refresh on the view
 * model given to its constructor.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Interfaces.Views;

namespace LannoTix.Core.Views.PagesBase;

public class ToolbarRefresh : AwesomeToolbarItemV6
{
    public ToolbarRefresh(IHaveRefreshCommand vm)
    {
        Text = "Rafraichir";
        Icon = AwesomeCharV6.ArrowsRotate;
        Order = ToolbarItemOrder.Primary;
        Clicked += async (s,
                          e) =>
                   {
                       await vm.Refresh();
                   };
    }
}
