/*
 * Code-behind for a slide Grid that builds its XAML layout, then sets its image from a file.
 */
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Extensions;

namespace LannoTix.Core.Views.Xaml.Documents.Presentation;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DocumentSlide2 : Grid {
    public DocumentSlide2() {
        InitializeComponent();
        // Must follow InitializeComponent, which creates Page2Image.
        Page2Image.Source = LocalImageSource.FromFile("Document_Slider_1.jpg");
    }
}
