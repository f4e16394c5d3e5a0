/*
 * Shows motives as a read-only list of colored labels with one item per row. Conflicting items are
 * styled the same way as in the selector: dark bold text for confirmed conflicts, orange for
 * unconfirmed ones, and an "(xN)" suffix when the count is above one. The header's visibility
 * follows HideTitles.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.Layout;
using LannoTix.Core.Views.UserControls;
using Mobile.Core.Views.Materials;

namespace LannoTix.Core.Views.Xaml.AssetMotiveViews;


public partial class MotivesView
{
    public MotivesView()
    {
        InitializeComponent();
        SetPanels(MotivesGrid);
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        // Title visibility is updated before the base handling runs, each time HideTitles raises a
        // change.
        if (propertyName == nameof(HideTitles))
        {
            MotivesTitle.IsVisible = !HideTitles;
        }
        base.OnPropertyChanged(propertyName);
    }

    protected override View CreateItem(GridCollection grid, ColorLabelViewModel item, int i)
    {
        // Every item adds its own auto-height row, and the item's index becomes its row number.
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var stack = new ColorLabel
        {
            Color = item.Color,
            Text = item.Text,
            BindingContext = item,
        };

        if (item.BookingConflicts)
        {
            if (item.IsConflictedConfirmed)
            {
                stack.TextColor = MaterialHelper.EnumToColor(MaterialColorEnum.MaterialMain900);
                stack.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                stack.TextColor = MaterialHelper.EnumToColor(MaterialColorEnum.MaterialOrange400);
            }

            if (item.ConflictsCount > 1)
            {
                stack.Text += $" (x{item.ConflictsCount})";
            }
        }

        Grid.SetRow(stack, i);

        return stack;
    }

    /// <summary>
    /// Italic placeholder shown when there is no item to display.
    /// </summary>
    protected override View? CreateNoItem()
    {
        return new Label
        {
            Text = $"Aucun élément.",
            TextColor = Theme.NoInfoColor,
            FontAttributes = FontAttributes.Italic
        };
    }
}
