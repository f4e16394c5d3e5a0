/*
 * Builds an appointment list cell in code: a one-unit separator line above a grid with a colored
 * status strip, subject, status, description, start time and a row of indicator icons. Every
 * control binds to a property of the cell's binding context. Colors and converters are looked up
 * by key in the application's resources while the cell is built. Each call to LoadDataTemplate
 * returns a new ViewCell with its own controls.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Views;
using AwesomeLabelV6 = LannoTix.Core.Views.AwesomeLabelV6;

namespace LannoTix.Core.Resources.Styles;

public partial class Templates : Microsoft.Maui.Controls.ResourceDictionary
{
	private sealed partial class AppointmentCellTemplate
	{
		internal object LoadDataTemplate()
		{
			var rootStackLayout = new StackLayout { Spacing = 0.0 };

			var separator = new BoxView { HeightRequest = 1.0 };
			// The separator's color is read once here from the resources, so it does not follow
			// later changes to the "LightGray" entry.
			separator.SetValue(BoxView.ColorProperty, GetResource("LightGray"));
			rootStackLayout.Children.Add(separator);

			var grid = new Grid();
			// Columns are a 14-unit status strip, a star column that takes the remaining width for
			// text, an Auto column, and a fixed 50-unit column for the time.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14.0) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50.0) });
			// The first row is fixed at 36 units for the subject, the next two size to their
			// content, and the last adds 10 units of bottom space.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36.0) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10.0) });

			var statusBar = new BoxView();
			// The "." path passes the whole context object to the converter, so the strip's color
			// can come from several appointment properties at once.
			statusBar.SetBinding(BoxView.ColorProperty, new Binding(".", converter: (IValueConverter)GetResource("AppointmentStatusColorConverter")));
			// The strip spans all four rows and stays in the default column 0.
			Grid.SetRowSpan(statusBar, 4);
			grid.Children.Add(statusBar);

			var subjectLabel = new Label
			{
				Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 18.0
			};
			Grid.SetColumn(subjectLabel, 1);
			Grid.SetRow(subjectLabel, 0);
			// The subject spans columns 1 and 2, so it can use the Auto column but stops before
			// the time column.
			Grid.SetColumnSpan(subjectLabel, 2);
			subjectLabel.SetBinding(Label.TextProperty, new Binding("Subject"));
			subjectLabel.SetValue(Label.TextColorProperty, GetResource("CellNameColor"));
			grid.Children.Add(subjectLabel);

			var statusLabel = new Label
			{
				Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
				FontSize = 14.0
			};
			Grid.SetColumn(statusLabel, 1);
			Grid.SetRow(statusLabel, 1);
			Grid.SetColumnSpan(statusLabel, 2);
			statusLabel.SetBinding(Label.TextProperty, new Binding("Status", converter: (IValueConverter)GetResource("AppointmentStatusConverter")));
			// The same Status value drives both the text and the visibility, each through its own
			// converter.
			statusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: (IValueConverter)GetResource("ConfirmedToCollapseConverter")));
			statusLabel.SetValue(Label.TextColorProperty, GetResource("CellSubTitleColor"));
			grid.Children.Add(statusLabel);

			var descriptionLabel = new Label
			{
				Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 14.0
			};
			Grid.SetColumn(descriptionLabel, 1);
			Grid.SetRow(descriptionLabel, 2);
			// The description stays in column 1 only, leaving columns 2 and 3 of rows 1 and 2 to
			// the icon row.
			descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
			descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: (IValueConverter)GetResource("EmptyStringToCollapseConverter")));
			descriptionLabel.SetValue(Label.TextColorProperty, GetResource("CellSubTitleColor"));
			grid.Children.Add(descriptionLabel);

			var timeLabel = new Label
			{
				FontSize = 14.0,
				Margin = new Thickness(0.0, 12.0, 8.0, 0.0),
				HorizontalOptions = LayoutOptions.End
			};
			Grid.SetColumn(timeLabel, 3);
			Grid.SetRow(timeLabel, 0);
			// The "HH:mm" format gives 24-hour time, so a start of 2:05 PM shows as "14:05".
			timeLabel.SetBinding(Label.TextProperty, new Binding("StartDateTime", stringFormat: "{0:HH:mm}"));
			timeLabel.SetValue(Label.TextColorProperty, GetResource("CellTimeColor"));
			grid.Children.Add(timeLabel);

			var iconsStackLayout = new StackLayout
			{
				HeightRequest = 24.0,
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0.0, 0.0, 8.0, 0.0)
			};
			Grid.SetRow(iconsStackLayout, 1);
			Grid.SetColumn(iconsStackLayout, 2);
			Grid.SetColumnSpan(iconsStackLayout, 2);
			// The icons span rows 1 and 2 and columns 2 and 3. End alignment keeps them against
			// the cell's right margin.
			Grid.SetRowSpan(iconsStackLayout, 2);

			var assetIcon = new AwesomeLabelV6();
			assetIcon.SetValue(AwesomeLabelV6.IconProperty, (AwesomeCharV6)34);
			// Each icon's visibility binds directly to a context property, so a true value shows
			// that icon.
			assetIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAsset"));
			iconsStackLayout.Children.Add(assetIcon);

			var atHomeIcon = new AwesomeLabelV6();
			atHomeIcon.SetValue(AwesomeLabelV6.IconProperty, (AwesomeCharV6)2896);
			atHomeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAtHome"));
			iconsStackLayout.Children.Add(atHomeIcon);

			// The bill reminder is a plain Label with a fixed euro sign instead of an icon glyph.
			var billReminderLabel = new Label { Text = "€" };
			billReminderLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BillReminder"));
			iconsStackLayout.Children.Add(billReminderLabel);

			var blockedIcon = new AwesomeLabelV6();
			blockedIcon.SetValue(AwesomeLabelV6.IconProperty, (AwesomeCharV6)933);
			blockedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBlocked"));
			iconsStackLayout.Children.Add(blockedIcon);

			grid.Children.Add(iconsStackLayout);
			rootStackLayout.Children.Add(grid);

			return new ViewCell { View = rootStackLayout };
		}

		/// <summary>
		/// The lookup uses the current application's resources, so each key must be present before
		/// the cell is built.
		/// </summary>
		private static object GetResource(string key)
		{
			return Application.Current.Resources[key];
		}
	}
}
