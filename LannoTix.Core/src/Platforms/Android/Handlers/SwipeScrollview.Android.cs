/*
 * Replaces the scroll view handler's platform view with a SwipeScrollView built from the app's
 * scroll view theme and style attribute.
 */
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace LannoTix.Core.Platforms.Android.Handlers
{
    public class SwipeScrollViewHandler : ScrollViewHandler
    {
        protected override MauiScrollView CreatePlatformView()
        {
            // FillViewport stretches short content to the scroll view's height.
            var scrollView = new SwipeScrollView(new global::Android.Views.ContextThemeWrapper(MauiContext.Context,
                Resource.Style.scrollViewTheme), null, Resource.Attribute.scrollViewStyle)
            {
                FillViewport = true,
                ClipToOutline = true,
            };

            return scrollView;
        }
    }
}
