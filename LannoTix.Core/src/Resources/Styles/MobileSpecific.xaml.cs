/*
 * MAUI resource dictionary whose styles load from its companion XAML markup.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace LannoTix.Core.Resources.Styles;
public partial class MobileSpecific : global::Microsoft.Maui.Controls.ResourceDictionary
{
	/// <summary>
	/// Without InitializeComponent the dictionary stays empty when merged.
	/// </summary>
	public MobileSpecific() => InitializeComponent();
}
