/*
 * Builds a section-title label whose text is bound to the item's TitreSection and whose text
 * colour is the OnSurface material colour.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Views.MarkupExtensions;

namespace LannoTix.Core.Views.Xaml.CreateAccount;

public partial class PhysicianAccountCreation : ContentPage
{
	private sealed partial class SectionTitleTemplate
	{
		internal object LoadDataTemplate()
		{
			var label = new Label();
			label.SetBinding(Label.TextProperty, "TitreSection");

			var material = new MaterialExtension
			{
				Color = MaterialColorEnum.OnSurface
			};
			// The material extension is evaluated in code with no service provider, each time a
			// label is created.
			label.SetValue(Label.TextColorProperty, material.ProvideValue(null));

			return label;
		}
	}
}
