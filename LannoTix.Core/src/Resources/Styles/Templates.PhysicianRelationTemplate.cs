/*
 * Builds a label, shown in code rather than XAML, whose text shows a physician's name and whose
 * background comes from the physician's colour, passed through a converter looked up by key.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Resources.Styles;

public partial class Templates : ResourceDictionary {
	private object LoadPhysicianRelationTemplate() {
		var label = new Label {
			Margin = new Thickness(4.0),
			Padding = new Thickness(4.0, 0.0),
		};
		label.SetBinding(Label.TextProperty, new Binding(nameof(PhysicianPatientRelation.PhysicianName)));
		label.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(PhysicianPatientRelation.PhysicianColor), converter: FindConverter("SlotColorBackgroundConverter")));
		return label;
	}

	private IValueConverter FindConverter(string key) {
		// The key is looked up in this dictionary first, then in the application's resources; a
		// missing key or a non-converter value gives null.
		if (TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
			return value as IValueConverter;
		return null;
	}
}
