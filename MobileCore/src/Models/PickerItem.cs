namespace Mobile.Core.Models
{
    /// <summary>
    /// Élément d'une liste de choix : une clé et son libellé.
    /// </summary>
    public class PickerItem
    {
        public object Key { get; set; }

        public string DisplayValue { get; set; }

        /// <summary>
        /// Ordre d'affichage.
        /// </summary>
        public int Priority { get; set; }

        public override string ToString()
        {
            return DisplayValue;
        }
    }

    /// <summary>
    /// Élément d'une liste de choix à clé typée.
    /// </summary>
    public class PickerItem<T> : PickerItem
    {
        public PickerItem(T key, string displayValue)
        {
            base.Key = key;
            DisplayValue = displayValue;
        }

        public new T Key => (T)base.Key;
    }

    /// <summary>
    /// Élément d'une liste de choix dont la clé peut être vide.
    /// </summary>
    public class NullablePickerItem<T> : PickerItem where T : struct
    {
        public NullablePickerItem(T? key, string displayValue)
        {
            base.Key = key;
            DisplayValue = displayValue;
        }

        public new T? Key => (T?)base.Key;
    }
}
