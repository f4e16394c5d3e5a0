/*
 * Renders assets as a read-only single-column list of colored labels, one auto-height row per
 * item, with the same conflict coloring and count suffix as the selector view. The assets title
 * follows the inverse of HideTitles, and an empty list shows an italic placeholder.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.Layout;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.AssetMotiveViews;

public partial class AssetsView : MotiveAssetBaseView
{
    public AssetsView()
    {
        InitializeComponent();
        SetPanels(null, AssetsGrid);
    }
    protected override void OnPropertyChanged(string propertyName = null)
    {
        // Title visibility is set before the base call, which still rebuilds grids for Assets and
        // Motives changes.
        if (propertyName == nameof(HideTitles))
        {
            this.AssetsTitle.IsVisible = !HideTitles;
        }
        base.OnPropertyChanged(propertyName);
    }
    protected override View CreateItem(GridCollection grid, ColorLabelViewModel item, int i)
    {
        // The base class clears row definitions before building, so each item's row at index i
        // matches the row added here.
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        var asset = new ColorLabel { Color = item.Color, Text = item.Text, BindingContext = item };
        if (item.BookingConflicts)
        {
            if (item.IsConflictedConfirmed)
            {
                // Confirmed conflicts use the bold _200 shade; unconfirmed ones use Orange_900.
                asset.TextColor = MaterialHelper.EnumToColor(Mobile.Core.Views.Materials.MaterialColorEnum._200);
                asset.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                asset.TextColor = MaterialHelper.EnumToColor(Mobile.Core.Views.Materials.MaterialColorEnum.Orange_900);
            }
            if (item.ConflictsCount > 1)
            {
                // Appended only when there is more than one conflict, e.g. " (x2)".
                asset.Text += $" (x{item.ConflictsCount})";

            }
        }
        Grid.SetRow(asset, i);
        return asset;
    }

    protected override View CreateNoItem()
    {
        return new Label { Text = "Aucun élément.", TextColor = Theme.NoInfoColor, FontAttributes = FontAttributes.Italic };
    }
}
