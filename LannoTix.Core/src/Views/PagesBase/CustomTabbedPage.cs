/*
 * On iOS, each newly added tab page with a font icon gets two tinted copies of that icon. The
 * UnselectedTabColor copy is set directly. The SelectedTabColor copy is applied by a style trigger
 * while the page is this tabbed page's CurrentPage. Only Add changes are handled, and pages with
 * other icon sources stay unchanged.
 */
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace LannoTix.Core.Views.PagesBase;

public class CustomTabbedPage : TabbedPage
{
    protected override void OnPagesChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnPagesChanged(e);
        if (DeviceInfo.Platform == DevicePlatform.iOS && e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (var page in e.NewItems.OfType<Page>())
            {
                FixSelectedIconColoriOS(page);
            }
        }
    }

    protected override void OnHandlerChanging(HandlerChangingEventArgs args)
    {
        base.OnHandlerChanging(args);
    }

    protected void FixSelectedIconColoriOS(Page page)
    {
        var fontImageSource = page.IconImageSource as FontImageSource;
        if (fontImageSource == null)
        {
            return;
        }
        // Only glyph, font family and size are copied, and the tab colors are read once, when the
        // page is added.
        page.IconImageSource = new FontImageSource
                               {
                                   Glyph      = fontImageSource.Glyph,
                                   FontFamily = fontImageSource.FontFamily,
                                   Size       = fontImageSource.Size,
                                   Color      = UnselectedTabColor,
                               };

        // Assigning this style replaces any style the page already had.
        var style = new Style(typeof(Page))
        { ApplyToDerivedTypes = true };
        var styleTrigger = style.Triggers;

        // The trigger watches CurrentPage on this tabbed page and, when it equals this page, swaps
        // in the selected-color icon.
        var currentPageTrigger = new DataTrigger(typeof(Page))
                                 {
                                     Binding = new Binding("CurrentPage", source: this),
                                     Value   = page,
                                 };
        currentPageTrigger.Setters.Add(IconImageSourceProperty,
                                       new FontImageSource
                                       {
                                           Glyph      = fontImageSource.Glyph,
                                           FontFamily = fontImageSource.FontFamily,
                                           Size       = fontImageSource.Size,
                                           Color      = SelectedTabColor,
                                       });

        styleTrigger.Add(currentPageTrigger);
        page.Style = style;
    }
}
