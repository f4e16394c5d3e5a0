/*
 * A picker page that lists prescribers and hands the one the user taps to the caller's callback on
 * the main thread. The view model is loaded each time the page appears, and every change to the
 * search text refilters it. A selection can arrive either through the ListView ItemSelected event,
 * wired in the constructor, or through a CollectionView selection handler. The close button pops
 * the modal page.
 */
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Maui.Controls;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Prescribers;
using LannoTix.Core.Views.PagesBase;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Core.Views.Xaml.Prescribers
{
    public partial class PrescriberListView : ContentPageBase
    {
        private readonly Func<Models.Db.Prescriber, Task> _callBack;
        private readonly PrescriberListViewModel _prescriberListViewModel;

        public PrescriberListView(Func<Models.Db.Prescriber, Task> callBack)
        {
            _callBack = callBack;

            InitializeComponent();
            // Read after InitializeComponent so that any binding context the markup assigns is
            // already present; the cast yields null for any other type.
            _prescriberListViewModel = BindingContext as PrescriberListViewModel;
            PrescriberList.ItemSelected += PrescriberListOnItemSelected;
        }

        private void PrescriberListOnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // ItemSelected also fires with null when the selection is cleared, so nothing is
            // passed on then.
            if (e.SelectedItem == null)
            {
                return;
            }

            var prescriber = e.SelectedItem as Models.Db.Prescriber;
            App.InvokeOnMainThread(async () => await _callBack.Invoke(prescriber));
        }

        protected override async void OnAppearing()
        {
            // The view model finishes loading before base.OnAppearing runs.
            await _prescriberListViewModel.Initialize();
            base.OnAppearing();
        }
        
        private void PrescriberSelectedCallBack(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection at the end of this handler raises this event again with an
            // empty selection, which ends here.
            if (e.CurrentSelection is null || !e.CurrentSelection.Any())
            {
                return;
            }

            var prescriber = e.CurrentSelection.FirstOrDefault() as Models.Db.Prescriber;
            // The callback is queued, not awaited, so the selection is cleared straight away and
            // the same prescriber can be picked again.
            App.InvokeOnMainThread(async () => await _callBack.Invoke(prescriber));
            
            ((CollectionView)sender).SelectedItem = null;
        }

        private async void Button_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
        {
            // Filtering already happens on each text change, so the search button only hides the
            // keyboard.
            await SearchBar.HideKeyboardAsync();
        }

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _prescriberListViewModel.Filter();
        }
    }
}
