/*
 * Code-behind for a page that sends SMS reminders for appointments. It takes its view model from
 * the XAML binding context, adds a refresh toolbar item, and initializes the view model each time
 * the page appears. Toggling the switch or changing the picker reloads the appointment list.
 * Sending needs two permissions in turn: phone state, then SMS. Selecting an appointment opens it.
 */
using System;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.ViewModels.Sms;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Services;

namespace LannoTix.Core.Views.Xaml.SMS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendRemindersView
    {
        private readonly SendRemindersViewModel _sendRemindersViewModel;

        public SendRemindersView()
        {
            InitializeComponent();

            // BindingContext is set by the XAML during InitializeComponent, so this cast must come
            // after it.
            _sendRemindersViewModel = (SendRemindersViewModel)BindingContext;
            ToolbarItems.Add(new ToolbarRefresh(_sendRemindersViewModel));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _sendRemindersViewModel.Initialize();
        }

        async void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            // Guards against the event firing before the constructor has assigned the field.
            if (_sendRemindersViewModel != null)
            {
                await _sendRemindersViewModel.UpdateAppointments();
            }
        }
        
        async void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_sendRemindersViewModel != null)
            {
                await _sendRemindersViewModel.UpdateAppointments();
            }
        }

        async void SendButton_OnClicked(object sender, EventArgs e)
        {
            // On refusal, the alert's retry button asks again, and the loop repeats until
            // permission is granted. Cancel leaves without sending.
            if (!await MobileUnity.Resolve<IDeviceSmsService>().RequestPhoneStatePermission())
            {
                do
                {
                    if (!await DisplayAlert("Rappel SMS impossible", "Vous devez autoriser l'application afin d'envoyer des SMS. Vous pouvez également le faire depuis les paramètres du téléphone", "Réessayer", "Annuler"))
                    {
                        return;
                    }
                }
                while (!await MobileUnity.Resolve<IDeviceSmsService>().RequestPhoneStatePermission());
            }

            // The SMS permission is requested only after phone-state permission is granted. If it
            // is denied, an alert is shown and nothing is sent.
            if (await NavigationService.RequestPermission<Permissions.Sms>())
            {
                await _sendRemindersViewModel.Send();
            }
            else
            {
                await DisplayAlert("SMS non envoyés", "Vous devez autoriser l'application afin d'envoyer des SMS.", "Ok");
            }
        }

        async void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            // The selected item is either the Appointment itself or a visual element whose
            // BindingContext holds one.
            var rdv = e.SelectedItem as Appointment;
            if (rdv == null)
            {
                var t = e.SelectedItem as VisualElement;
                if (t == null)
                {
                    return;
                }

                rdv = t.BindingContext as Appointment;
            }

            if (rdv == null)
            {
                return;
            }

            // Office SMS entries do not open an appointment.
            if (rdv.IsForOfficeSMS)
            {
                return;
            }

            await NavigateToAppointment(sender, e);
        }
    }
}
