/*
 * Adds keyed data templates to the markup resources when the dictionary is built. The
 * appointment-asset template is built in code: each use makes a two-column grid holding a colour
 * swatch and a name label.
 */
using LannoTix.Core.Models.Db;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace LannoTix.Core.Resources.Styles
{
	public partial class Templates : ResourceDictionary
	{
		public Templates()
		{
			// Markup resources load first, so the keys added below join the same dictionary.
			InitializeComponent();
			Add("AppointmentAssetRelationTemplate", CreateAppointmentAssetRelationTemplate());
			// Les autres modèles construits en code (Templates.MotiveRelationTemplate, .WeekDayFilterTemplate, .PhysicianRelationTemplate), que les cellules de
			// Templates.xaml demandent par clé.
			Add("MotiveAppointmentRelationTemplate", new DataTemplate(LoadMotiveRelationTemplate));
			Add("PhysicianPatientRelationTemplate", new DataTemplate(LoadPhysicianRelationTemplate));
			Add("WeekDayFilterTemplate", CreateWeekDayFilterTemplate());
		}

		private DataTemplate CreateAppointmentAssetRelationTemplate()
		{
			// The lambda runs once per created view, so each cell gets its own grid, name scope
			// and bindings.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(20) },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};

				var nameScope = new NameScope();
				// A per-cell scope keeps the "ColorBox" name from clashing between cells.
				NameScope.SetNameScope(grid, nameScope);

				var colorBox = new BoxView
				{
					StyleId = "ColorBox",
					HeightRequest = 15,
					WidthRequest = 15,
					Margin = new Thickness(4, 4)
				};
				((INameScope)nameScope).RegisterName("ColorBox", colorBox);
				// The converter is looked up when each cell is built, so "SlotColorConverter" must
				// be in this dictionary by then.
				colorBox.SetBinding(BoxView.ColorProperty,
					new Binding(nameof(AppointmentAssetRelation.Color),
						converter: (IValueConverter)this["SlotColorConverter"]));
				grid.Children.Add(colorBox);

				var nameLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					LineBreakMode = LineBreakMode.CharacterWrap,
					FontSize = 14
				};
				Grid.SetColumn(nameLabel, 1);
				// The path reads Name from the Asset of the cell's binding context.
				nameLabel.SetBinding(Label.TextProperty, "Asset.Name");
				grid.Children.Add(nameLabel);

				return grid;
			});
		}
	}

}
