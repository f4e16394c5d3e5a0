/*
 * Lays out its visible children row by row in a column count derived from its own width. Loading
 * and width changes call SetChildren, which rebuilds row and column definitions and places
 * children only when the column count or margin state changed. A child's IsVisible change forces
 * that rebuild, because the visible set changes while the count may not. When the grid is wide
 * enough, star columns flank the fixed-width columns so the content sits centred.
 */
using System.ComponentModel;

namespace LannoTix.Core.Views.UserControls;

public class AdaptativeGrid : Grid
{
    public static readonly BindableProperty MaxColumnWidthProperty = BindableProperty.Create(nameof(MaxColumnWidth), typeof(double), typeof(AdaptativeGrid), 750.0, BindingMode.TwoWay);
    public static readonly BindableProperty MaxColumnProperty = BindableProperty.Create(nameof(MaxColumn), typeof(int), typeof(AdaptativeGrid), 1, BindingMode.TwoWay);

    /// <summary>
    /// Column count and margin state from the last rebuild. SetChildren compares against them to
    /// skip unchanged layouts, and it sets them before SetRowsAndColumns and ArrangeChildren read
    /// them.
    /// </summary>
    private int _actualNumberOfColumns;
    private bool _hasMargins;

    public double MaxColumnWidth
    {
        get => (double)GetValue(MaxColumnWidthProperty);
        set
        {
            if (MaxColumnWidth == value) return;
            SetValue(MaxColumnWidthProperty, value);
            OnPropertyChanged();
        }
    }

    public int MaxColumn
    {
        get => (int)GetValue(MaxColumnProperty);
        set
        {
            if (MaxColumn == value) return;
            SetValue(MaxColumnProperty, value);
            OnPropertyChanged();
        }
    }

    public AdaptativeGrid()
    {
        MaxColumnWidth = 750;
        MaxColumn = 1;
        Loaded += OnLoaded;
    }

    #region event-handler

    private void OnLoaded(object? sender, EventArgs e)
    {
        SetChildren();
    }

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);

        // Subscribing to each child lets visibility changes re-flow the grid. The matching
        // unsubscribe in OnChildRemoved stops removed views from triggering layouts.
        if (child is View view)
            view.PropertyChanged += OnChildPropertyChanged;
    }

    protected override void OnChildRemoved(Element child, int oldIndex)
    {
        base.OnChildRemoved(child, oldIndex);

        if (child is View view)
            view.PropertyChanged -= OnChildPropertyChanged;
    }

    private void OnChildPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IsVisible))
            SetChildren(true);
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        if (propertyName == nameof(Width))
            SetChildren();

        base.OnPropertyChanged(propertyName);
    }

    #endregion

    /// <summary>
    /// Place the children in the grid
    /// </summary>
    private void ArrangeChildren(IReadOnlyList<IView> visibleChildren)
    {
        for (var i = 0; i < visibleChildren.Count; i++)
        {
            var child = visibleChildren[i];
            // Fills left to right, then down: with 2 columns the fifth child (i = 4) lands in row
            // 2, column 0, or in column 1 when the left margin column takes index 0.
            SetRow(child, i / _actualNumberOfColumns);
            SetColumn(child, _hasMargins ? i % _actualNumberOfColumns + 1 : i % _actualNumberOfColumns);
        }
    }

    /// <summary>
    /// Get the number of column of the Grid. The width is based on the MaxColumnWidth property
    /// </summary>
    private int ExpectedNumberOfColumn()
    {
        // Counts the whole columns that fit, at least 1 and at most MaxColumn: Width 1600 with
        // MaxColumnWidth 750 gives 2, and a width of zero or less gives 1.
        return Math.Min(MaxColumn, Math.Max(1, (int)(Width / MaxColumnWidth)));
    }

    /// <summary>
    /// Place the children on the grid, if there is a change of the number of column, call the method to arrange the children
    /// </summary>
    private void SetChildren(bool force = false)
    {
        var numberOfColumn = ExpectedNumberOfColumn();
        // True only when the width exceeds MaxColumn full columns, which also means the column
        // count has reached MaxColumn.
        var hasMargins = Width > MaxColumn * MaxColumnWidth;

        if (!force && _actualNumberOfColumns == numberOfColumn && hasMargins == _hasMargins) return;
        _actualNumberOfColumns = numberOfColumn;
        _hasMargins = hasMargins;

        var visibleChildren = Children?.Where(x => x.Visibility == Visibility.Visible).ToArray() ?? [];

        SetRowsAndColumns(visibleChildren);
        ArrangeChildren(visibleChildren);
    }

    /// <summary>
    /// Build the rows and columns definition in the grid
    /// </summary>
    /// <param name="visibleChildren">List of the visible children</param>
    private void SetRowsAndColumns(IReadOnlyCollection<IView> visibleChildren)
    {
        // Ceiling division: 5 children in 2 columns give (5 + 1) / 2 = 3 rows, and no children
        // give 0 rows.
        var numberOfRows = (visibleChildren.Count + _actualNumberOfColumns - 1) / _actualNumberOfColumns;
        RowDefinitions.Clear();
        // A lone row in a one-column grid stretches to fill the height; every other row sizes to
        // its content.
        for (var i = 0; i < numberOfRows; i++)
            RowDefinitions.Add(new RowDefinition()
            {
                Height = MaxColumn == 1 && numberOfRows == 1 ? GridLength.Star : GridLength.Auto
            });

        ColumnDefinitions.Clear();
        // Example: Width 2000, MaxColumnWidth 750 and MaxColumn 2 give star, 750, 750, star, so
        // the leftover 500 is split evenly between the two sides.
        if (_hasMargins)
        {
            ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Star
            });
            for (var i = 0; i < _actualNumberOfColumns; i++)
                ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = MaxColumnWidth
                });
            ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Star
            });
        }
        else
        {
            for (var i = 0; i < _actualNumberOfColumns; i++)
                ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = GridLength.Star
                });
        }
    }
}
