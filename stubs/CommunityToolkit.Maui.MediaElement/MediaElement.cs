// Stand-in for CommunityToolkit.Maui.MediaElement (package CommunityToolkit.Maui.MediaElement, not served here):
// the MediaElement view, its failure event and the toolkit's XAML namespace.
// Playing is the device player's part: with no renderer the view only keeps what the page sets on it.
using System;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Core.Primitives;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "toolkit")]

namespace CommunityToolkit.Maui.Core.Primitives
{
    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class MediaElement : View
    {
        public bool ShouldAutoPlay { get; set; }

        public bool ShouldKeepScreenOn { get; set; }

        public bool ShouldShowPlaybackControls { get; set; } = true;

        public Uri? Source { get; set; }

        public string MetadataTitle { get; set; } = string.Empty;

        public event EventHandler<MediaFailedEventArgs> MediaFailed;
    }
}
