/*
 * Adds and removes batches of child views while holding back child arrangement until each batch is
 * done. A shared flag is cleared when a batch starts and set again just before its last view goes
 * in or out. While the flag is clear, ArrangeOverride reports the bounds without placing children.
 * RemoveAndAddRange can post its final add to the main thread.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LannoTix.Core.Views.Layout;

public class GridCollection : Grid
{
    /// <summary>
    /// True when arrangement may run; it starts true so the grid arranges normally outside a batch.
    /// </summary>
    private bool _isLoaded = true;

    public void AddRange(IList<View> views,
                         bool resetChildren = false)
    {
        // Null or empty input never touches the flag, but it can still clear the grid when
        // resetChildren is set.
        if (views == null || !views.Any())
        {
            if (resetChildren)
            {
                Clear();
            }

            return;
        }

        _isLoaded = false;

        if (resetChildren)
        {
            Clear();
        }

        for (var i = 0; i < views.Count; i++)
        {
            // The flag is set before the last Add, so only changes made earlier in the batch see
            // it cleared; for three views, the first two adds run with it clear.
            if (i == views.Count - 1)
            {
                _isLoaded = true;
            }

            Add(views[i]);
        }
    }

    public void RemoveRange(IList<View> views)
    {
        if (views == null || !views.Any())
        {
            return;
        }

        _isLoaded = false;


        for (var i = 0; i < views.Count; i++)
        {
            if (i == views.Count - 1)
            {
                _isLoaded = true;
            }

            Remove(views[i]);
        }
    }

    public void RemoveAndAddRange(IList<View> viewsToRemove,
                                  IList<View> viewsToAdd,
                                  bool forceUiThread = false)
    {
        if ((viewsToRemove == null || !viewsToRemove.Any()) && (viewsToAdd == null || !viewsToAdd.Any()))
        {
            return;
        }

        _isLoaded = false;

        if (viewsToRemove != null && viewsToRemove.Any())
        {
            foreach (var v in viewsToRemove)
            {
                Remove(v);
            }
        }

        // When there is nothing to add, the flag is restored here, because the loop below would
        // never reach its last index.
        if (viewsToAdd == null || !viewsToAdd.Any())
        {
            _isLoaded = true;
            return;
        }

        for (var i = 0; i < viewsToAdd.Count; i++)
        {
            if (i == viewsToAdd.Count - 1)
            {
                _isLoaded = true;

                if (forceUiThread)
                {
                    // The lambda indexes the last element instead of capturing i, since i has
                    // moved past the end by the time the posted work runs.
                    MainThread.BeginInvokeOnMainThread(() => Add(viewsToAdd[viewsToAdd.Count - 1]));
                }
                else
                {
                    Add(viewsToAdd[i]);
                }
            }
            else
            {
                Add(viewsToAdd[i]);
            }
        }
    }

    protected override Size ArrangeOverride(Rect bounds)
    {
        if (!_isLoaded)
        {
            // Reports the full bounds size without arranging any child.
            return new Size(bounds.Width, bounds.Height);
        }

        return base.ArrangeOverride(bounds);
    }
}
