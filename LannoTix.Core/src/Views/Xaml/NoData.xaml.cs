/*
 * Code-behind for a content view whose layout comes entirely from compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace LannoTix.Core.Views.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NoData : ContentView
{
	public NoData()
	{
		InitializeComponent();
	}
}
