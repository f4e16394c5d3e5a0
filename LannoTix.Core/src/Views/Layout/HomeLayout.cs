/*
 * Lays out visible children as a wrapping grid of equal-width cells, with the column count taken
 * from the width divided by MinimumWidth. The layout is its own layout manager, so Measure and
 * then ArrangeChildren are called on it directly. Both skip hidden children, and for a finite
 * width they work out the column count the same way.
 */
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace LannoTix.Core.Views.Layout;

public class HomeLayout : Microsoft.Maui.Controls.Layout, ILayoutManager
{
    private int _seperatorSize = 1;
    public  int MinimumWidth   = 140;
    public  int RowHeight      = 140;

    /// <summary>
    /// Returning this sends layout calls to the Measure and ArrangeChildren methods below.
    /// </summary>
    protected override ILayoutManager CreateLayoutManager()
    {
        return this;
    }

    public int SeperatorSize
    {
        get
        {
            return _seperatorSize;
        }
        set
        {
            // An equal value returns early, so no notification or remeasure happens.
            if (_seperatorSize == value)
            {
                return;
            }

            _seperatorSize = value;

            OnPropertyChanged();
            InvalidateMeasure();
        }
    }

    public Size Measure(double widthConstraint,
                        double heightConstraint)
    {
        var count = this.Count(x =>
                                   x.Visibility == Visibility.Visible
        );
        if (count == 0)
        {
            return new Microsoft.Maui.SizeRequest(new Size(0, 0));
        }

        // If the width is below MinimumWidth, a single column is used.
        var nbItemsInARow           = double.IsInfinity(widthConstraint) ? count : Math.Max(1, (int)Math.Floor(widthConstraint / MinimumWidth));
        // This is the number of rows. For example, with a width of 300 there are 2 columns;
        // 5 items give 5/2 = 2.5, which rounds up to 3 rows of 140, so 420.
        var nbItemsPerPercentage    = double.IsInfinity(widthConstraint) ? 1 : (double)count / nbItemsInARow;
        // With an infinite width, all items share one row, so the height is a single RowHeight.
        var height                  = Math.Ceiling(nbItemsPerPercentage) * RowHeight;
        return new Microsoft.Maui.SizeRequest(new Size(widthConstraint, height));
    }

    public Size ArrangeChildren(Rect bounds)
    {
        if (this.Count(a =>
                           a.Visibility == Visibility.Visible
           ) == 0)
        {
            return new Size(0, 0);
        }

        // Cells share the width left after the separators. With a width of 300 and MinimumWidth
        // 140 there are 2 columns and 1 separator, so each child is (300 - 1) / 2 = 149.5 wide.
        var nbItemsInARow = Math.Max(1, (int)Math.Floor(bounds.Width / MinimumWidth));
        var nbSeperator   = nbItemsInARow - 1;
        var childWidth    = (bounds.Width - (nbSeperator * SeperatorSize)) / nbItemsInARow;

        var currentRow = 0;
        var childX     = bounds.X;
        var childY     = bounds.Y;

        foreach (var child in this)
        {
            if (child.Visibility != Visibility.Visible)
            {
                continue;
            }

            child.Arrange(new Rect(childX, childY, childWidth, RowHeight));

            currentRow += 1;

            // After the last column, x returns to the left edge and y drops by one row plus one
            // separator; otherwise x moves right by one cell and one separator.
            if (nbItemsInARow == currentRow)
            {
                currentRow = 0;
                childX     = bounds.X;
                childY     = childY + RowHeight + SeperatorSize;
            }
            else
            {
                childX = childX + childWidth + SeperatorSize;
            }
        }

        return new Size(bounds.Width, bounds.Height);
    }
}

/// <summary>
/// Holds a visible child count, a cell size, and row and column counts, all set only through the
/// constructor.
/// </summary>
internal struct LayoutData
{
    public int VisibleChildCount { get; private set; }
    public Size CellSize { get; private set; }
    public int Rows { get; private set; }
    public int Columns { get; private set; }

    public LayoutData(int visibleChildCount,
                      Size cellSize,
                      int rows,
                      int columns)
    {
        VisibleChildCount = visibleChildCount;
        CellSize = cellSize;
        Rows = rows;
        Columns = columns;
    }
}
