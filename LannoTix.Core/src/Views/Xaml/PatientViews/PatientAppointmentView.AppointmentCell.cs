/*
 * Builds in code the list cell that shows one Appointment. The cell is a thin separator above a
 * grid holding a coloured status strip, the date, the time and duration, the physician, the
 * description, a row of indicator icons, a status text, and two nested lists of motives and
 * assets. Every value is data-bound against the cell's BindingContext, so each item it shows must
 * expose the Appointment properties named in the bindings. Converters, colours and item templates
 * all come through LookupResource, which checks the page's resources before the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Views.MarkupExtensions;
using LannoTix.Core.Views.PagesBase;
using System;

namespace LannoTix.Core.Views.Xaml.PatientViews;
public partial class PatientAppointmentView : ContentPageBase
{
	/// <summary>
	/// Builds a fresh view tree on every call, so no elements are shared between cells.
	/// </summary>
	private ViewCell CreateAppointmentCell()
	{
		var separator = new BoxView { HeightRequest = 1 };
		separator.SetValue(BoxView.ColorProperty, LookupResource("LightGray"));

		// Two columns: a fixed 14-unit column for the status strip, then the rest. There are four
		// rows: a 25-unit date row, then three Auto rows for the details, the motives and the
		// assets.
		var grid = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(new GridLength(14)),
				new ColumnDefinition(GridLength.Star)
			},
			RowDefinitions =
			{
				new RowDefinition(new GridLength(25)),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			}
		};

		var statusBar = new BoxView();
		// The "." path hands the whole Appointment to the converter rather than a single property.
		statusBar.SetBinding(BoxView.ColorProperty, new Binding(".", converter: (IValueConverter)LookupResource("AppointmentStatusColorConverter")));
		// Spanning all four rows makes the strip run the full height of the grid. Its column
		// defaults to 0.
		Grid.SetRowSpan(statusBar, 4);
		grid.Children.Add(statusBar);

		var dateLabel = new Label
		{
			Margin = new Thickness(5, 3, 0, 0),
			FontSize = 18,
			TextColor = MaterialColor(MaterialColorEnum.Grey700)
		};
		Grid.SetColumn(dateLabel, 1);
		Grid.SetRow(dateLabel, 0);
		dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(Appointment.StartDateTime), converter: (IValueConverter)LookupResource("LongDateUpperConverter")));
		grid.Children.Add(dateLabel);

		var detailsLayout = new StackLayout { Margin = new Thickness(5, 3, 0, 0) };
		Grid.SetColumn(detailsLayout, 1);
		Grid.SetRow(detailsLayout, 1);

		var startSpan = new Span();
		// A start of 14:05 renders as "14:05". With the literal " - " span and the Duration text,
		// the label reads "14:05 - " followed by Duration's string form.
		startSpan.SetBinding(Span.TextProperty, new Binding(nameof(Appointment.StartDateTime), stringFormat: "{0:HH:mm}"));
		var durationSpan = new Span();
		durationSpan.SetBinding(Span.TextProperty, new Binding(nameof(Appointment.Duration)));
		var timeLabel = new Label
		{
			FontSize = 14,
			TextColor = MaterialColor(MaterialColorEnum.Grey600),
			FormattedText = new FormattedString
			{
				Spans = { startSpan, new Span { Text = " - " }, durationSpan }
			}
		};
		detailsLayout.Children.Add(timeLabel);

		var physicianLabel = new Label
		{
			Margin = new Thickness(0),
			FontSize = 14,
			FontAttributes = FontAttributes.Bold
		};
		physicianLabel.SetBinding(Label.TextProperty, new Binding(nameof(Appointment.PhysicianName), stringFormat: "Avec {0}"));
		// Visibility is computed from the same PhysicianName through the looked-up converter, so
		// the text and its visibility follow one source.
		physicianLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Appointment.PhysicianName), converter: (IValueConverter)LookupResource("EmptyStringToCollapseConverter")));
		physicianLabel.SetValue(Label.TextColorProperty, LookupResource("CellSubTitleColor"));
		detailsLayout.Children.Add(physicianLabel);

		var descriptionLabel = new Label
		{
			Margin = new Thickness(0),
			LineBreakMode = LineBreakMode.TailTruncation,
			FontSize = 14
		};
		descriptionLabel.SetBinding(Label.TextProperty, new Binding(nameof(Appointment.Description)));
		descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Appointment.Description), converter: (IValueConverter)LookupResource("EmptyStringToCollapseConverter")));
		descriptionLabel.SetValue(Label.TextColorProperty, LookupResource("CellSubTitleColor"));
		detailsLayout.Children.Add(descriptionLabel);

		grid.Children.Add(detailsLayout);

		var iconsLayout = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Start,
			Margin = new Thickness(0, 8, 8, 0)
		};
		// The icons share row 0, column 1 with dateLabel. End alignment puts them at the right
		// edge of the date row, over the same area.
		Grid.SetRow(iconsLayout, 0);
		Grid.SetColumn(iconsLayout, 1);

		var motivesIcon = new AwesomeLabelV6();
		motivesIcon.SetValue(AwesomeLabelV6.IconProperty, AwesomeCharV6.ClipboardList);
		motivesIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Appointment.Motives), converter: (IValueConverter)LookupResource("EmptyListToCollapseConverter")));
		iconsLayout.Children.Add(motivesIcon);

		var assetIcon = new AwesomeLabelV6();
		assetIcon.SetValue(AwesomeLabelV6.IconProperty, AwesomeCharV6.Paperclip);
		assetIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Appointment.HasAsset)));
		iconsLayout.Children.Add(assetIcon);

		var atHomeIcon = new AwesomeLabelV6();
		atHomeIcon.SetValue(AwesomeLabelV6.IconProperty, AwesomeCharV6.House);
		atHomeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Appointment.IsAtHome)));
		iconsLayout.Children.Add(atHomeIcon);

		// This is a plain text label, not an icon glyph, but it is shown and hidden like the icons
		// beside it.
		var billReminderLabel = new Label { Text = "€" };
		billReminderLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Appointment.BillReminder)));
		iconsLayout.Children.Add(billReminderLabel);

		var blockedIcon = new AwesomeLabelV6();
		blockedIcon.SetValue(AwesomeLabelV6.IconProperty, AwesomeCharV6.Ban);
		blockedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Appointment.IsBlocked)));
		iconsLayout.Children.Add(blockedIcon);

		grid.Children.Add(iconsLayout);

		var statusLabel = new Label
		{
			Margin = new Thickness(0, 0, 8, 0),
			HorizontalOptions = LayoutOptions.End,
			FontSize = 14
		};
		// It shares row 1 with detailsLayout and sits at its right end.
		Grid.SetRow(statusLabel, 1);
		Grid.SetColumn(statusLabel, 1);
		statusLabel.SetBinding(Label.TextProperty, new Binding(nameof(Appointment.Status), converter: (IValueConverter)LookupResource("AppointmentStatusConverter")));
		statusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Appointment.Status), converter: (IValueConverter)LookupResource("ConfirmedToCollapseConverter")));
		statusLabel.SetValue(Label.TextColorProperty, LookupResource("CellSubTitleColor"));
		grid.Children.Add(statusLabel);

		var motivesLayout = new StackLayout();
		Grid.SetRow(motivesLayout, 2);
		Grid.SetColumn(motivesLayout, 1);
		motivesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(Appointment.Motives)));
		// The factory runs once per motive item, so the template resource is looked up each time
		// an item view is created.
		BindableLayout.SetItemTemplate(motivesLayout, new DataTemplate(CreateMotiveItemView));
		grid.Children.Add(motivesLayout);

		var assetsLayout = new StackLayout();
		Grid.SetRow(assetsLayout, 3);
		Grid.SetColumn(assetsLayout, 1);
		assetsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(Appointment.Assets)));
		BindableLayout.SetItemTemplate(assetsLayout, new DataTemplate(CreateAssetItemView));
		grid.Children.Add(assetsLayout);

		// Zero spacing keeps the separator directly on top of the grid.
		var cellLayout = new StackLayout { Spacing = 0 };
		cellLayout.Children.Add(separator);
		cellLayout.Children.Add(grid);

		return new ViewCell { View = cellLayout };
	}

	/// <summary>
	/// Lignes motif et matériel du rendez-vous : les modèles du dictionnaire Templates.
	/// </summary>
	private object CreateMotiveItemView()
	{
		// If the key resolves to nothing, LookupResource returns null and this call throws instead
		// of producing a view.
		return ((DataTemplate)LookupResource("MotiveAppointmentRelationTemplate")).CreateContent();
	}

	private object CreateAssetItemView()
	{
		return ((DataTemplate)LookupResource("AppointmentAssetRelationTemplate")).CreateContent();
	}

	private static Color MaterialColor(MaterialColorEnum color)
	{
		// Uses the markup extension directly from code, outside XAML, with no service provider.
		return new MaterialExtension { Color = color }.ProvideValue(null);
	}

	/// <summary>
	/// For a key defined in both places, the page's own resources win over the application's. When
	/// neither has it, the result is null. A null converter then leaves the binding unconverted.
	/// </summary>
	private object LookupResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var pageValue))
			return pageValue;
		// Application.Current is null-checked before its resources are read, so no application
		// yields null rather than an exception.
		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
			return appValue;
		return null;
	}
}
