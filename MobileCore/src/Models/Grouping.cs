using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mobile.Core.Models
{
    /// <summary>
    /// Groupe d'éléments sous une clé, pour les listes groupées.
    /// </summary>
    public class Grouping<TKey, TItem> : ObservableCollection<TItem>
    {
        public Grouping(TKey key, IEnumerable<TItem> items) : base(items)
        {
            Key = key;
        }

        public TKey Key { get; set; }
    }
}
