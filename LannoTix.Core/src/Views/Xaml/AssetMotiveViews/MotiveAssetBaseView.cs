/*
 * Base for views that render two bindable collections, Assets and Motives, into grids supplied by
 * a subclass through SetPanels. A change to either collection raises a property change that
 * rebuilds only its own grid from scratch: AddItems clears children and row definitions, then asks
 * the subclass's CreateItem for each item with a running index, or CreateNoItem when the
 * collection is null or empty. Subclasses call SetPanels after InitializeComponent; until then the
 * grids are null and rebuilds are skipped.
 */
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.Layout;

namespace LannoTix.Core.Views.Xaml.AssetMotiveViews
{
    public abstract class MotiveAssetBaseView : StackLayout
    {
        public static readonly BindableProperty AssetsProperty =
                BindableProperty.Create(nameof(Assets), typeof(IEnumerable<ColorLabelViewModel>), typeof(MotiveAssetBaseView), default(IEnumerable<ColorLabelViewModel>), BindingMode.TwoWay);
        public static readonly BindableProperty MotivesProperty =
               BindableProperty.Create(nameof(Motives), typeof(IEnumerable<ColorLabelViewModel>), typeof(MotiveAssetBaseView), default(IEnumerable<ColorLabelViewModel>), BindingMode.TwoWay);
        public static readonly BindableProperty HideTitlesProperty =
             BindableProperty.Create(nameof(HideTitles), typeof(bool), typeof(MotiveAssetBaseView), null, BindingMode.TwoWay);
        GridCollection _motivesGrid;
        GridCollection _assetsGrid;
        protected abstract View CreateItem(GridCollection grid, ColorLabelViewModel item, int i);
        protected abstract View CreateNoItem();
        /// <summary>
        /// Reassigning an object that Equals the current value does nothing, so an instance mutated
        /// in place is not redrawn.
        /// </summary>
        public IEnumerable<ColorLabelViewModel> Assets
        {
            get { return (IEnumerable<ColorLabelViewModel>)GetValue(AssetsProperty); }
            set
            {
                if (Equals(Assets, value))
                    return;
                SetValue(AssetsProperty, value);
                OnPropertyChanged(nameof(Assets));
            }
        }
        public IEnumerable<ColorLabelViewModel> Motives
        {
            get { return (IEnumerable<ColorLabelViewModel>)GetValue(MotivesProperty); }
            set
            {
                if (Equals(Motives, value))
                    return;
                SetValue(MotivesProperty, value);
                OnPropertyChanged(nameof(Motives));
            }
        }

        public bool HideTitles
        {
            get { return (bool)GetValue(HideTitlesProperty); }
            set
            {
                if (HideTitles == value)
                    return;
                SetValue(HideTitlesProperty, value);
                OnPropertyChanged(nameof(HideTitles));
            }
        }
        /// <summary>
        /// Builds both grids immediately with current values, so collections bound before the grids
        /// were known are still shown; a null grid leaves its collection unrendered.
        /// </summary>
        protected void SetPanels(GridCollection motivesGrid, GridCollection assetsGrid = null)
        {
            _assetsGrid = assetsGrid;
            _motivesGrid = motivesGrid;
            AddItems(Assets, _assetsGrid);
            AddItems(Motives, _motivesGrid);
        }
        /// <summary>
        /// The subclass may override this too and must call the base for the rebuilds to happen.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            switch (propertyName)
            {
                case nameof(Assets):
                    BuildAssets();
                    break;
                case nameof(Motives):
                    BuildMotives();
                    break;

                default:
                    break;
            }
            base.OnPropertyChanged(propertyName);
        }

        private void BuildAssets()
        {
            AddItems(Assets, _assetsGrid);
        }
        private void BuildMotives()
        {
            AddItems(Motives, _motivesGrid);
        }

        private void AddItems(IEnumerable<ColorLabelViewModel> items, GridCollection grid)
        {
            if (grid == null)
                return;
            // Rows are cleared along with children because CreateItem adds row definitions on each
            // build, and without this they would pile up across rebuilds.
            grid.Children.Clear();
            grid.RowDefinitions.Clear();

            if (items == null || !items.Any())
            {
                // With titles hidden, an empty collection leaves the grid blank instead of showing
                // the placeholder.
                if (HideTitles)
                    return;
                var noItem = CreateNoItem();
                // The placeholder spans two columns so it can cover a two-column layout.
                Grid.SetColumnSpan(noItem,2);
                grid.Add(noItem);
                return;
            }
            // The index passed to CreateItem starts at 0 and lets subclasses compute the row and
            // column; CreateItem may add row definitions to the grid before any child is added.
            var j = 0;
            var children = new List<View>();
            foreach (var item in items)
            {
                var child = CreateItem(grid, item, j);
                children.Add(child);
                j++;
            }
            // All children are built first and then added in one call.
            grid.AddRange(children, true);
        }

    }
}
