/*
 * Shows the log of sent SMS reminders on Android; on other platforms only a not-available panel is
 * shown. On Android the page opens on a help panel until the user confirms it once (saved in
 * UserSettings) or when the constructor is asked to force it. Confirming swaps the panel for the
 * list and adds the clear and info toolbar buttons. The view model comes from BindingContext and
 * is reloaded whenever the page appears or the checkbox toggles, and tapping a log opens its
 * details page.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Sms;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using LannoTix.Core.Models.Db;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.Xaml.SMS;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SmsLogsView :  ContentPage
    {
        private readonly RemindersSummaryViewModel _remindersSummaryViewModel;
        /// <summary>
        /// Set by AddToolbarItems so that pressing OK again, after the info button has shown the
        /// help panel, does not add a second pair of buttons.
        /// </summary>
        private bool _hasAddedToolbarItem;
        private readonly bool _fromParameters;

        public SmsLogsView() : this(false)
        {
        }
        
        public SmsLogsView(bool forceShowInfo)
        {
            _fromParameters = forceShowInfo;
            
            // Read once here, so the choice of panel below is fixed when the page is built.
            var hasViewedInfoScreen = UserSettings.Current.HasViewedSmsWarningView;
            
            InitializeComponent();

            // The cast throws if BindingContext holds another type.
            _remindersSummaryViewModel = (RemindersSummaryViewModel)BindingContext;
            
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                NotAvailablePanel.IsVisible = false;
                // For example, a first visit gives false || x = false, negated to true, so the
                // help panel shows without toolbar buttons. A later visit without forcing gives
                // false, so the list and buttons show at once.
                var showInfo = !hasViewedInfoScreen || forceShowInfo;
                if (!showInfo)
                {
                    AddToolbarItems();
                }
                HelpPanel.IsVisible = showInfo;
                RemindersSentList.IsVisible = !showInfo;
            }
            else
            {
                NotAvailablePanel.IsVisible = true;
                HelpPanel.IsVisible = false;
                RemindersSentList.IsVisible = false;
            }
        }

        private void AddToolbarItems()
        {
            // Keeps the buttons Android-only even if this is called from OkButton_OnClicked.
            if (DeviceInfo.Platform != DevicePlatform.Android)
                return;

            _hasAddedToolbarItem = true;

            ToolbarClearAction();
            ToolbarInfoAction();
        }

        private void ToolbarClearAction()
        {
            var action = new AwesomeToolbarItemV6(AwesomeCharV6.Eraser)
            {
                Text = "Nettoyer",
                Order = ToolbarItemOrder.Primary
            };
            action.Clicked += async (s, e) => { await ClearTraces(); };

            ToolbarItems.Add(action);
        }

        private void ToolbarInfoAction()
        {
            var cal = new AwesomeToolbarItemV6(AwesomeCharV6.CircleInfo)
            {
                Text = "Info",
                Order = ToolbarItemOrder.Primary
            };
            // Hiding CancelButton leaves OK as the way back to the list, and OK then skips
            // re-adding buttons because of _hasAddedToolbarItem.
            cal.Clicked += (s, e) => 
            {
                CancelButton.IsVisible = false;
                HelpPanel.IsVisible = true;
                RemindersSentList.IsVisible = false;
            };

            ToolbarItems.Add(cal);
        }

        private void ToolbarSendAction()
        {
            var cal = new AwesomeToolbarItemV6(AwesomeCharV6.Check)
            {
                Text = "Valider",
                Order = ToolbarItemOrder.Primary
            };
            cal.Clicked += async (s, e) => { await Navigation.PushAsync(new SendRemindersView()); };

            ToolbarItems.Add(cal);
        }

        protected override async void OnAppearing()
        {
            // Runs on every appearance, so coming back from the details or send pages reloads the
            // data.
            await _remindersSummaryViewModel.Initialize();
            
            base.OnAppearing();

        }

        private async void CancelButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void OkButton_OnClicked(object sender, EventArgs e)
        {
            // Saved so that later pages built without forcing skip the help panel.
            UserSettings.Current.HasViewedSmsWarningView = true;
            UserSettings.Current.Save();
            HelpPanel.IsVisible = false;
            RemindersSentList.IsVisible = true;
            if (!_hasAddedToolbarItem)
            {
                AddToolbarItems();
            }
        }

        private async void DeleteTracesButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await ClearTraces();
        }

        private async Task ClearTraces()
        {
            // DisplayAlert returns true only for "Supprimer"; choosing "retour" leaves the list
            // untouched.
            if (await DisplayAlert(null, "Vous allez vider la liste des rappels SMS envoyés. Êtes-vous sûr(e)?", "Supprimer", "retour"))
            {
                await _remindersSummaryViewModel.CleanTraces();
            }
        }

        private async void RemindersSentList_OnItemSelected(object? sender, SelectedItemChangedEventArgs e)
        {
            var log = e.SelectedItem as SmsBulkLog;
            // Also returns early for the event raised when the selection is reset to null further
            // down.
            if (log == null)
                return;
            
            await Navigation.PushAsync(new SmsLogDetailsView(log.Id));
            
            // Clearing the selection lets the same row be tapped again after coming back.
            RemindersSentList.SelectedItem = null;
        }

        private async void SendButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SendRemindersView());
        }

        private async void CheckBoxLabel_OnToggled(object sender, ToggledEventArgs e)
        {
            // Reloads the view model on every toggle, in either direction.
            await _remindersSummaryViewModel.Initialize();
        }
    }
