/*
 * Holds a bindable list with loading and end-of-data flags. SetList replaces the whole collection
 * and AddRange appends to it, and both fire ItemsUpdated afterwards. Trigger picks the item
 * TriggerCount places from the end: with 20 items and TriggerCount 5 it is Items[15]. It is null
 * while fewer items exist.
 */
using LannoTix.Core.Interfaces;
using static LannoTix.Core.Models.EventHandlers;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views;

namespace LannoTix.Core.Models.Ui;

public class UpdatableList<T> : ViewModelBase, IUpdatableList
{
    private bool _isLoading;
    private bool _noMoreData;
    private ObservableRangeCollection<T> _items;

    public event ItemsUpdatedHandler ItemsUpdated;


    public UpdatableList(int triggerCount)
    {
        TriggerCount = triggerCount;
    }

    public void SetList(IEnumerable<T> items)
    {
        this.Items = new ObservableRangeCollection<T>(items);
        this.ItemsUpdated?.Invoke();
    }

    /// <summary>
    /// Appends to the existing collection, so SetList must have created it first.
    /// </summary>
    public void AddRange(IEnumerable<T> items)
    {
        Items.AddRange(items);
        this.ItemsUpdated?.Invoke();
    }
    
    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            if (_isLoading == value)
                return;

            if (value == _isLoading) return;
            _isLoading = value;
            RaisePropertyChanged("IsLoading");
        }
    }

    public bool NoMoreData
    {
        get => _noMoreData;
        set
        {
            if (_noMoreData == value)
                return;

            if (value == _noMoreData) return;
            _noMoreData = value;
            RaisePropertyChanged("NoMoreData");
        }
    }

    public ObservableRangeCollection<T> Items
    {
        get => _items;
        // Replacing the collection also raises Count and Trigger, since both are computed from
        // Items.
        set
        {
            if (Equals(_items, value)) return;

            if (Equals(value, _items)) return;
            _items = value;
            RaisePropertyChanged("Count");
            RaisePropertyChanged("Trigger");
            RaisePropertyChanged("Items");
        }
    }

    public int Count => Items?.Count ?? 0;
    public int TriggerCount { get; }

    public object Trigger => Items != null && Items.Count >= this.TriggerCount ? Items[Items.Count - this.TriggerCount] : null;
}
