// Stand-in for CommunityToolkit.Maui's StatusBarBehavior and StatusBarStyle (package CommunityToolkit.Maui, not served here).
// The status bar belongs to the device: here the behaviour only keeps the colour and style the page asks for.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle
    {
        Default = 0,
        LightContent = 1,
        DarkContent = 2
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class StatusBarBehavior : Behavior<Page>
    {
        public Color StatusBarColor { get; set; } = Colors.Black;

        public StatusBarStyle StatusBarStyle { get; set; } = StatusBarStyle.Default;
    }
}
