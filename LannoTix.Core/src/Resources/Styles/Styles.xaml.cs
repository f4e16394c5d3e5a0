/*
 * Code-behind for a XAML resource dictionary whose styles and resources are declared in its
 * markup.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Views.MarkupExtensions;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml;

namespace LannoTix.Core.Resources.Styles
{
	public partial class Styles : ResourceDictionary
	{
		/// <summary>
		/// The dictionary's entries come from the XAML, so without InitializeComponent it would
		/// stay empty.
		/// </summary>
		public Styles() => InitializeComponent();
	}
}
