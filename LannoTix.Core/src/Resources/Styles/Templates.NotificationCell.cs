/*
 * Builds a notification list cell in code and returns it as a ViewCell, each time LoadDataTemplate
 * is called. It lays out a one-unit separator over a grid. The grid places an author colour block
 * and an overlaid icon in the left column, a title and date in the top row, and physician and
 * description text below. Every label binds to the cell's binding context, mostly through
 * converters. Each colour and converter is fetched through FindResource, so every key used must
 * exist in root or the application resources, or building the cell throws.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Views;

namespace LannoTix.Core.Resources.Styles;

public partial class Templates : ResourceDictionary
{
	private sealed partial class NotificationCellTemplate
	{
		internal object LoadDataTemplate()
		{
			var stack = new StackLayout { Spacing = 0 };

			var separator = new BoxView
			{
				Color = (Color)FindResource("LightGray"),
				HeightRequest = 1
			};
			// The separator comes first in the vertical stack, so it draws a one-unit line above
			// each cell's content.
			stack.Children.Add(separator);

			// Column 0 is fixed at 40 wide, column 1 takes the remaining width, and column 2 sizes
			// to the date text. Row 0 is 30 high and row 1 grows with the details.
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var authorColorBox = new BoxView();
			Grid.SetRow(authorColorBox, 0);
			Grid.SetRowSpan(authorColorBox, 2);
			Grid.SetColumn(authorColorBox, 0);
			authorColorBox.SetBinding(BoxView.ColorProperty, new Binding("NotificationAuthor", converter: (IValueConverter)FindResource("NotificationAuthorColorConverter")));
			grid.Children.Add(authorColorBox);

			// The icon shares the colour box's cell and spans both rows. It is added after the
			// box, so the Grid draws it on top.
			var notificationIconLabel = new AwesomeLabelV6();
			notificationIconLabel.SetBinding(AwesomeLabelV6.IconProperty, new Binding("NotificationType", converter: (IValueConverter)FindResource("NotificationIconConverter")));
			Grid.SetRow(notificationIconLabel, 0);
			Grid.SetRowSpan(notificationIconLabel, 2);
			Grid.SetColumn(notificationIconLabel, 0);
			notificationIconLabel.SetValue(Label.FontSizeProperty, 30d);
			notificationIconLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
			notificationIconLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			notificationIconLabel.SetValue(Label.TextColorProperty, Colors.White);
			grid.Children.Add(notificationIconLabel);

			var titleLabel = new Label
			{
				Margin = new Thickness(5, 5, 0, 0),
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = (Color)FindResource("CellNameColor")
			};
			Grid.SetColumn(titleLabel, 1);
			Grid.SetRow(titleLabel, 0);
			titleLabel.SetBinding(Label.TextProperty, new Binding("NotificationType", converter: (IValueConverter)FindResource("NotificationTitleConverter")));
			titleLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, titleLabel.GetType());
			grid.Children.Add(titleLabel);

			var detailsStack = new StackLayout();
			Grid.SetColumn(detailsStack, 1);
			Grid.SetRow(detailsStack, 1);
			// Spanning columns 1 and 2 lets the details wrap under the date as well as the title.
			Grid.SetColumnSpan(detailsStack, 2);

			var physicianLabel = new Label
			{
				Margin = new Thickness(5, 0, 0, 0),
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.WordWrap,
				FontSize = 14,
				TextColor = (Color)FindResource("CellSubTitleColor")
			};
			// For PhysicianName "X", the label reads "Pour X".
			physicianLabel.SetBinding(Label.TextProperty, new Binding("PhysicianName", stringFormat: "Pour {0}"));
			// Visibility is derived from the same PhysicianName value through a converter,
			// independently of the formatted text binding.
			physicianLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PhysicianName", converter: (IValueConverter)FindResource("EmptyStringToCollapseConverter")));
			detailsStack.Children.Add(physicianLabel);

			var descriptionLabel = new Label
			{
				Margin = new Thickness(5, 0, 0, 0),
				LineBreakMode = LineBreakMode.WordWrap,
				FontSize = 14,
				TextColor = (Color)FindResource("CellSubTitleColor")
			};
			// The path "." hands the whole bound item to the converter rather than a single
			// property.
			descriptionLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("NotificationDescriptionAuthorConverter")));
			detailsStack.Children.Add(descriptionLabel);

			grid.Children.Add(detailsStack);

			var dateLabel = new Label
			{
				FontSize = 14,
				Margin = new Thickness(0, 5, 8, 0),
				HorizontalOptions = LayoutOptions.End,
				TextColor = (Color)FindResource("CellTimeColor")
			};
			Grid.SetColumn(dateLabel, 2);
			Grid.SetRow(dateLabel, 0);
			dateLabel.SetBinding(Label.TextProperty, new Binding("CreationDate", converter: (IValueConverter)FindResource("DateConverter")));
			grid.Children.Add(dateLabel);

			stack.Children.Add(grid);

			var viewCell = new ViewCell { View = stack };
			return viewCell;
		}

		/// <summary>
		/// Keys are looked up in root first, when it is a ResourceDictionary, and then in
		/// Application.Current.Resources. A key missing from both throws KeyNotFoundException.
		/// </summary>
		private object FindResource(string key)
		{
			if (root is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
