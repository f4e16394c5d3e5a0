/*
 * Extends the observable collection with batch edits. Each batch edits the inner Items list
 * directly, so no per-item change events fire, then raises one Reset so bound views reload the
 * whole list once per batch.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace LannoTix.Core.Views
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection() : base() { }
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }

        public void AddRange(IEnumerable<T> collection)
        {
            if (collection is null) throw new ArgumentNullException(nameof(collection));
            // An empty input returns before any change, so no Reset is raised.
            if (!collection.Any()) return;
            foreach (var i in collection) Items.Add(i);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Raises Reset without changing anything, forcing bound views to reread every item.
        /// </summary>
        public void UpdateCollection() { OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)); }

        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection is null) throw new ArgumentNullException(nameof(collection));
            if (!collection.Any()) return;
            // List removal drops only the first equal item per input element, and ignores elements
            // not present.
            foreach (var i in collection) Items.Remove(i);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Replace(T item) => ReplaceRange(new T[] { item });

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection is null) throw new ArgumentNullException(nameof(collection));
            // Unlike AddRange and RemoveRange, an empty input still clears the list and raises
            // Reset.
            Items.Clear();
            foreach (var i in collection) Items.Add(i);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
