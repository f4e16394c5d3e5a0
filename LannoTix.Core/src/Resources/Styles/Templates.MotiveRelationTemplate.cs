/*
 * Builds the visual tree for one motive relation row in code: a grid with a small color box and a
 * title label. Both are bound to the item's data context. The box reads Color through a converter
 * found by FindStaticResource, and the label reads Motive.Title.
 */
namespace LannoTix.Core.Resources.Styles;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using LannoTix.Core.Models.Db;

public partial class Templates : ResourceDictionary
{
    private object LoadMotiveRelationTemplate()
    {
        var grid = new Grid();
        var nameScope = new NameScope();
        NameScope.SetNameScope(grid, nameScope);

        grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(20)));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        var colorBox = new BoxView
        {
            HeightRequest = 15,
            WidthRequest = 15,
            Margin = new Thickness(4, 4),
        };
        ((INameScope)nameScope).RegisterName("ColorBox", colorBox);
        if (colorBox.StyleId == null)
        {
            colorBox.StyleId = "ColorBox";
        }
        colorBox.SetBinding(
            BoxView.ColorProperty,
            new Binding(nameof(MotiveAppointmentRelation.Color), converter: FindStaticResource("SlotColorConverter") as IValueConverter));
        grid.Children.Add(colorBox);

        var label = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.CharacterWrap,
            FontSize = 14,
        };
        // The label takes the star column, so it fills whatever width remains after the fixed
        // 20-unit color column.
        Grid.SetColumn(label, 1);
        label.SetBinding(Label.TextProperty, new Binding("Motive.Title"));
        grid.Children.Add(label);

        return grid;
    }

    /// <summary>
    /// Checks this dictionary first, then application resources, so a local entry overrides an
    /// app-wide one with the same key; returns null when neither has it.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        return null;
    }
}
