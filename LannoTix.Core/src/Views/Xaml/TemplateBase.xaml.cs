/*
 * Control template whose visuals come from its compiled XAML.
 */
namespace LannoTix.Core.Views.Xaml;

[Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class TemplateBase : Microsoft.Maui.Controls.ControlTemplate
{
	public TemplateBase()
	{
		// Without this call, the template's XAML content is never loaded.
		InitializeComponent();
	}
}
