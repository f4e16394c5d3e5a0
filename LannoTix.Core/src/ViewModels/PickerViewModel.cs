/*
 * Holds a picker's choices, the selected key and the display text for that key. SelectedText is
 * recomputed by matching the key against Items whenever SelectedKey changes or RaiseSelected is
 * called. If Items is replaced later, the text is only updated when SetText runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Models;

namespace LannoTix.Core.ViewModels
{
    public class PickerViewModel<T> : ViewModelBase, IPickerViewModel
    {
        private T _selectedKey;
        private string _title;
        public string Title
        {
            get => _title;
            set => Set(value, RaisePropertyChanged, ref _title);
        }
        private IList<PickerItem<T>> _items;
        public IList<PickerItem<T>> Items
        {
            get => _items;
            set => Set(value, RaisePropertyChanged, ref _items);
        }
        public T SelectedKey
        {
            get => _selectedKey;
            set
            {
                // The text is recomputed only when Set reports that the value changed.
                if (Set(value, RaisePropertyChanged, ref _selectedKey))
                {
                    SetText();
                }
            }
        }
        public event EventHandler Selected;
        public void RaiseSelected()
        {
            Selected?.Invoke(this, EventArgs.Empty);
            // The text is recomputed after the Selected handlers have run, so it reflects any key
            // they set.
            SetText();
        }
        private string _selectedText;
        public string SelectedText
        {
            get => _selectedText;
            private set => Set(value, RaisePropertyChanged, ref _selectedText);
        }
        public void SetText()
        {
            // If Items is null or no item's key equals SelectedKey, the text becomes null.
            SelectedText = Items?.FirstOrDefault(x => x.Key.Equals(SelectedKey))?.DisplayValue;
        }
    }
}
