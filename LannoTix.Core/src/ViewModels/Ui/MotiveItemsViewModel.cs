/*
 * Plain holder for a titled group of MotiveItem rows. The title constructor also makes the group
 * visible; the empty one leaves IsVisible false and Items null. Its properties raise no change
 * notifications.
 */
using System.Collections.Generic;

namespace LannoTix.Core.ViewModels.Ui
{
    public class MotiveItemsViewModel
    {
        public MotiveItemsViewModel()
        {
        }

        public MotiveItemsViewModel(string title)
        {
            Title = title;
            IsVisible = true;
        }

        public string Title { get; set; }
        public List<MotiveItem> Items { get; set; }

        public bool IsVisible { get; set; }
    }
}
