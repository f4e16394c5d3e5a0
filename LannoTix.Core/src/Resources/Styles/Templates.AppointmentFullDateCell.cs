/*
 * Builds a list cell for one appointment in code: a thin separator above a grid that holds a
 * status color strip, the subject, optional status and description lines, a long-form start date,
 * a row of flag icons, and nested lists of motives and assets. Every color and converter comes
 * from LookupResource, which checks root before the application's resources. Nested rows reuse
 * MotiveRelationTemplate and AssetRelationTemplate and are handed the same root and parentValues,
 * so their lookups resolve the same way. All bindings are relative to the cell's binding context,
 * so the cell shows data only once the list assigns an item to it.
 */
namespace LannoTix.Core.Resources.Styles;

using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

public partial class Templates : global::Microsoft.Maui.Controls.ResourceDictionary
{
    private sealed partial class AppointmentFullDateCellTemplate
    {
        /// <summary>
        /// Builds a new ViewCell tree on every call and caches nothing, so each list row owns its
        /// controls. Resources are resolved while the tree is built, so a missing key throws here,
        /// before any data is bound.
        /// </summary>
        internal object LoadDataTemplate()
        {
            ViewCell cell = new ViewCell();
            StackLayout content = new StackLayout { Spacing = 0 };

            // One-unit rule drawn above the grid; the parent's Spacing of 0 keeps it flush against
            // the grid.
            BoxView separator = new BoxView { HeightRequest = 1 };
            separator.SetValue(BoxView.ColorProperty, LookupResource("LightGray"));
            content.Children.Add(separator);

            Grid grid = new Grid();
            // Column 0 is a fixed 14-unit strip for the status bar, column 1 takes the remaining
            // width for text, and column 2 sizes to the date and icons. Row 0 is fixed at 36,
            // while rows 1 to 3 size to their content, so empty motive or asset lists take no
            // height.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            BoxView statusBar = new BoxView();
            // The path "." binds the whole item, so the converter receives the appointment itself
            // rather than a single property.
            statusBar.SetBinding(BoxView.ColorProperty, new Binding(".", converter: (IValueConverter)LookupResource("AppointmentStatusColorConverter")));
            // Spanning all four rows keeps the strip running the full height of the cell, however
            // many nested rows appear.
            Grid.SetRowSpan(statusBar, 4);
            grid.Children.Add(statusBar);

            Label subject = new Label
            {
                Margin = new Thickness(5, 10, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 18
            };
            Grid.SetColumn(subject, 1);
            Grid.SetRow(subject, 0);
            subject.SetBinding(Label.TextProperty, new Binding("Subject"));
            subject.SetValue(Label.TextColorProperty, LookupResource("CellNameColor"));
            grid.Children.Add(subject);

            StackLayout details = new StackLayout();
            Grid.SetColumn(details, 1);
            Grid.SetRow(details, 1);

            Label status = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 14
            };
            status.SetBinding(Label.TextProperty, new Binding("Status", converter: (IValueConverter)LookupResource("AppointmentStatusConverter")));
            // Status feeds two converters: the one above supplies the text, and this one decides
            // whether the line is shown at all.
            status.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: (IValueConverter)LookupResource("ConfirmedToCollapseConverter")));
            status.SetValue(Label.TextColorProperty, LookupResource("CellSubTitleColor"));
            details.Children.Add(status);

            Label description = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 14
            };
            description.SetBinding(Label.TextProperty, new Binding("Description"));
            // The same Description value drives the line's visibility, so an empty description
            // takes no space in the details stack.
            description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: (IValueConverter)LookupResource("EmptyStringToCollapseConverter")));
            description.SetValue(Label.TextColorProperty, LookupResource("CellSubTitleColor"));
            details.Children.Add(description);
            grid.Children.Add(details);

            Label startDate = new Label
            {
                FontSize = 14,
                Margin = new Thickness(0, 12, 8, 0),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(startDate, 2);
            Grid.SetRow(startDate, 0);
            startDate.SetBinding(Label.TextProperty, new Binding("StartDateTime", converter: (IValueConverter)LookupResource("LongDateConverter")));
            startDate.SetValue(Label.TextColorProperty, LookupResource("CellTimeColor"));
            grid.Children.Add(startDate);

            // Sits under the date in row 1 of column 2 and is right-aligned. Each icon hides
            // itself through its own boolean binding, so only the flags that are set appear.
            StackLayout icons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 8, 0)
            };
            Grid.SetRow(icons, 1);
            Grid.SetColumn(icons, 2);

            global::LannoTix.Core.Views.AwesomeLabelV6 assetIcon = new global::LannoTix.Core.Views.AwesomeLabelV6();
            assetIcon.SetValue(global::LannoTix.Core.Views.AwesomeLabelV6.IconProperty, (global::Mobile.Core.Views.AwesomeV6.AwesomeCharV6)34);
            assetIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAsset"));
            icons.Children.Add(assetIcon);

            global::LannoTix.Core.Views.AwesomeLabelV6 homeIcon = new global::LannoTix.Core.Views.AwesomeLabelV6();
            homeIcon.SetValue(global::LannoTix.Core.Views.AwesomeLabelV6.IconProperty, (global::Mobile.Core.Views.AwesomeV6.AwesomeCharV6)2896);
            homeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAtHome"));
            icons.Children.Add(homeIcon);

            // A plain Label rather than AwesomeLabelV6, so this symbol is drawn in the default
            // font and not as an icon glyph.
            Label billIcon = new Label { Text = "€" };
            billIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("BillReminder"));
            icons.Children.Add(billIcon);

            global::LannoTix.Core.Views.AwesomeLabelV6 blockedIcon = new global::LannoTix.Core.Views.AwesomeLabelV6();
            blockedIcon.SetValue(global::LannoTix.Core.Views.AwesomeLabelV6.IconProperty, (global::Mobile.Core.Views.AwesomeV6.AwesomeCharV6)933);
            blockedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBlocked"));
            icons.Children.Add(blockedIcon);
            grid.Children.Add(icons);

            StackLayout motives = new StackLayout();
            Grid.SetRow(motives, 2);
            Grid.SetColumn(motives, 1);
            motives.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Motives"));
            // The factory builds a new MotiveRelationTemplate for each motive item and passes this
            // cell's root and parentValues along.
            BindableLayout.SetItemTemplate(motives, new DataTemplate(() => new MotiveRelationTemplate { root = root, parentValues = parentValues }.LoadDataTemplate()));
            grid.Children.Add(motives);

            StackLayout assets = new StackLayout();
            Grid.SetRow(assets, 3);
            Grid.SetColumn(assets, 1);
            assets.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Assets"));
            // Built the same way as the motives list, with one AssetRelationTemplate per asset
            // item.
            BindableLayout.SetItemTemplate(assets, new DataTemplate(() => new AssetRelationTemplate { root = root, parentValues = parentValues }.LoadDataTemplate()));
            grid.Children.Add(assets);

            content.Children.Add(grid);
            cell.View = content;
            return cell;
        }

        /// <summary>
        /// Checks root first, then Application.Current.Resources, so a key present in both resolves
        /// to root's value. If root is null or lacks the key and no application resource matches
        /// it, the method throws KeyNotFoundException naming the key.
        /// </summary>
        private object LookupResource(string key)
        {
            if (root != null && root.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
