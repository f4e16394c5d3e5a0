/*
 * Resource dictionary that loads its XAML-defined converters when constructed.
 */
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Resources.Styles;

public partial class Converters : ResourceDictionary
{
	public Converters()
	{
		InitializeComponent();
	}
}
