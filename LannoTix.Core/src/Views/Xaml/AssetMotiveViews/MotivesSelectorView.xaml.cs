/*
 * Shows motives as a grid of tickable colored labels, one per ColorLabelViewModel, laid out in
 * NbColumn columns and rows. Conflicting items get a warning color and a count suffix. Ticking an
 * item raises MotiveSelected with its Motive and marks every asset linked to that motive as
 * selected in Assets. IsForm switches the grid and header to form styles.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.Layout;
using LannoTix.Core.Views.UserControls;
using Mobile.Core.Views.Materials;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

namespace LannoTix.Core.Views.Xaml.AssetMotiveViews;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MotivesSelectorView
{
    private bool _isForm;
    
    public event EventHandler<Motive>? MotiveSelected;
    

    private int _nbColumn;

    /// <summary>
    /// Raises a change notification only when the value actually differs.
    /// </summary>
    protected int NbColumn
    {
        get => _nbColumn;
        set
        {
            if (_nbColumn == value) return;
            _nbColumn = value;
            OnPropertyChanged();
        }
    }
    
    public MotivesSelectorView()
    {
        InitializeComponent();
        SetPanels(MotivesGrid);
        // The constructor starts with one column. CreateItem divides by NbColumn and takes the
        // remainder, so a value of zero would make the integer modulo throw.
        NbColumn = 1;
    }

    public bool IsForm
    {
        get => _isForm;
        set
        {
            if (_isForm == value) return;
            _isForm = value;
            OnPropertyChanged();

            // The form styles are applied only when the flag turns on. Setting it back to false
            // does not restore the earlier styles.
            if (!value) return;

            MotivesGrid.Margin = new Thickness(0, 0, 0, 10);
            MotivesGrid.Style = (Style)Microsoft.Maui.Controls.Application.Current.Resources["FormSection"];
            MotiveLabel.Style = (Style)Microsoft.Maui.Controls.Application.Current.Resources["InfoSection"];
            MotiveIcon.Style = (Style)Microsoft.Maui.Controls.Application.Current.Resources["InfoSection"];
        }
    }


    protected override View CreateItem(GridCollection grid, ColorLabelViewModel item, int i)
    {
        // A row is added only for the first item of each row. With 3 columns, items 0, 3 and 6
        // each add one auto-height row.
        if (i % NbColumn == 0)
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var stack = new CheckBoxLabel
        {
            Color = item.Color,
            Text = item.Text,
            BindingContext = item,
            LineBreakMode = LineBreakMode.TailTruncation
        };

        if (item.BookingConflicts)
        {
            // Confirmed conflicts show in bold dark text and unconfirmed ones in orange. A count
            // above one appends a suffix, so a count of 3 gives " (x3)".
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

        stack.Toggled += CheckBoxLabelOnToggled;
        stack.SetBinding(CheckBoxLabel.IsToggledProperty, "IsSelected");

        // With 3 columns, item 4 goes to row 1 and column 1.
        Grid.SetRow(stack, (int)Math.Floor(i * 1.0 / NbColumn));
        Grid.SetColumn(stack, i % NbColumn);

        return stack;
    }

    protected override View CreateNoItem()
    {
        var label = new Label
        {
            Text = "Aucun élément. Connectez vous sur agenda-pro.example pour en créer.",
        };

        return label;
    }

    private void CheckBoxLabelOnToggled(object? sender, ToggledEventArgs e)
    {
        var color = (ColorLabelViewModel)((BindableObject)sender!).BindingContext;

        // The handler reads IsSelected from the item's view model rather than from the event args.
        // Unticking does nothing, so assets selected earlier stay selected.
        if (!color.IsSelected) return;

        var motive = color.Motive;

        if (motive != null) MotiveSelected?.Invoke(sender, motive);

        // Stops here if there is no motive, the motive has no related assets, or Assets is null.
        if (motive?.AssetsInRelation?.Any() != true || Assets == null) return;

        foreach (var assetRelation in motive.AssetsInRelation!)
        {
            // Each relation is matched to the first asset with the same id. Relations with no
            // matching asset are skipped.
            var asset = Assets.FirstOrDefault(x => x.Asset.Id == assetRelation.AssetId);

            if (asset != null) asset.IsSelected = true;
        }
    }
}
