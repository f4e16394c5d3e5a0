/*
 * Shows assets as a grid of check boxes, each bound to its item's IsSelected flag, laid out across
 * NbColumn columns with a new auto-height row started whenever an item's index is a multiple of
 * NbColumn. Items with booking conflicts get a colored label and a count suffix. Setting IsForm to
 * true swaps the grid, icon and label to the application's form and info styles.
 */
using System.Diagnostics.CodeAnalysis;
using LannoTix.Core.Helpers;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.Layout;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.AssetMotiveViews;

public partial class AssetsSelectorView : MotiveAssetBaseView
{
    private bool _isForm = false;
    public AssetsSelectorView()
    {
        InitializeComponent();
        // Motives get a null grid, so only the assets grid is ever filled by the base class.
        SetPanels(null, AssetsGrid);
        // With one column every item lands on its own row.
        NbColumn = 1;
    }

    public bool IsForm
    {
        get { return _isForm; }
        set
        {
            if (_isForm == value)
                return;

            _isForm = value;
            OnPropertyChanged(nameof(IsForm));
            // Styles are applied only on the switch to true; setting false afterwards leaves the
            // form styles in place.
            if (value)
            {
                AssetsGrid.Style = (Application.Current.Resources["FormSection"] as Style);
                AssetIcon.Style = (Application.Current.Resources["InfoSection"] as Style);
                AssetLabel.Style = (Application.Current.Resources["InfoSection"] as Style);
            }
        }
    }

    int _nbColumn;
    protected int NbColumn
    {
        get { return _nbColumn; }
        set
        {
            if (_nbColumn == value)
                return;

            _nbColumn = value;
            OnPropertyChanged(nameof(NbColumn));
        }
    }

    protected override View CreateItem(GridCollection grid, ColorLabelViewModel item, int i)
    {
        // For NbColumn 2, rows are added at i = 0, 2, 4, so each row holds two items.
        if (i % NbColumn == 0)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }

        var cb = new CheckBoxLabel { Color = item.Color, Text = item.Text, BindingContext = item,LineBreakMode = LineBreakMode.TailTruncation };
        if (item.BookingConflicts)
        {
            // Confirmed conflicts are shown bold in the _200 shade, unconfirmed ones in
            // Orange_900.
            if (item.IsConflictedConfirmed)
            {
                cb.TextColor = MaterialHelper.EnumToColor(Mobile.Core.Views.Materials.MaterialColorEnum._200);
                cb.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                cb.TextColor = MaterialHelper.EnumToColor(Mobile.Core.Views.Materials.MaterialColorEnum.Orange_900);
            }
            if (item.ConflictsCount > 1)
            {
                // For three conflicts the label reads "Name (x3)"; a single conflict adds no
                // suffix. Only the check box text changes, not the view model.
                cb.Text += $" (x{item.ConflictsCount})";

            }
        }

        cb.SetBinding(CheckBoxLabel.IsToggledProperty, nameof(ColorLabelViewModel.IsSelected));
        // Floor of the decimal quotient matches integer division for non-negative i; with NbColumn
        // 2, i = 3 gives row 1, column 1.
        Grid.SetRow(cb, (int)Math.Floor((decimal)i / NbColumn));
        Grid.SetColumn(cb, i % NbColumn);
        return cb;
    }

    protected override View CreateNoItem()
    {
        return new Label { Text = "Aucun élément. Connectez vous sur agenda-pro.example pour en créer." };
    }
}
