/*
 * Builds a presentation slide and fills its image from a local file.
 */
using LannoTix.Core.Extensions;

namespace LannoTix.Core.Views.Xaml.Documents.Presentation;

public partial class DocumentSlide3
{
    public DocumentSlide3()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates the Image element.
        Image.Source = LocalImageSource.FromFile("Document_Slider_2.jpg");
    }
}
