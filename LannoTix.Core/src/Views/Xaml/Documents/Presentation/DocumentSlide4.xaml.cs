/*
 * Builds a presentation slide from its markup alone, with no code-side setup.
 */
namespace LannoTix.Core.Views.Xaml.Documents.Presentation;

public partial class DocumentSlide4
{
    public DocumentSlide4()
    {
        InitializeComponent();
    }
}
