/*
 * A scrollable notification-settings view that a parent page hosts through IWrappedView. When it
 * appears, it records and saves in the user settings that these parameters were shown. When it
 * disappears, it sends its view model's data. When built for a popup, assigning the parent page
 * adds a toolbar item that pops the modal and shows a validate button that also pops it.
 */
using System.Threading.Tasks;
using LannoTix.Core.ViewModels.Parameters;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml.Parameters;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsParametersView : ScrollView, IWrappedView
    {
        private ContentPageBase _parentPage;
        /// <summary>
        /// Set only by the constructors and read by the ParentPage setter to decide whether modal
        /// controls are added.
        /// </summary>
        private readonly bool _fromPopupPage;

        public NotificationsParametersView()
        {
            _fromPopupPage = false;
            InitializeComponent();
        }

        public NotificationsParametersView(bool fromPopupPage)
        {
            _fromPopupPage = fromPopupPage;
            InitializeComponent();
        }

        public string Title => "Paramètres de notifications";

        public async Task OnDisappearing()
        {
            // The direct cast requires BindingContext to be a NotificationsParametersViewModel.
            await ((NotificationsParametersViewModel)BindingContext).Send();
        }

        public ContentPageBase ParentPage
        {
            get => _parentPage;
            set
            {
                // Reassigning the same page returns early, so the toolbar item is not added twice.
                if (Equals(_parentPage, value))
                {
                    return;
                }

                _parentPage = value;
                OnPropertyChanged();
                if (_fromPopupPage)
                {
                    // In popup mode the assigned page must not be null.
                    _parentPage.AddPopModalToolbarItem();
                    ValidateButton.IsVisible = true;
                }
            }
        }

        public Task OnAppearing()
        {
            var settings = UserSettings.Current;
            // Saving straight away makes the flag persist.
            settings.HasPopNotificationsParameters = true;
            settings.Save();

            return Task.CompletedTask;
        }

        private async void Button_OnClicked(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
