using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using Microsoft.Maui.Networking;

namespace LannoTix.Core.ViewModels.Sms
{
    /// <seealso cref="LannoTix.Core.PageViewModelBase" />
    /// <seealso cref="LannoTix.Core.Interfaces.Views.IHaveRefreshCommand" />
    public class SendRemindersViewModel : PageViewModelBase, IHaveRefreshCommand
    {
        private readonly UserSettings _userSettings;
        private string _text;
        private bool _generateText;

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal))
                    return;
                _text = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [generate text].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [generate text]; otherwise, <c>false</c>.
        /// </value>
        public bool GenerateText
        {
            get => _generateText;
            set
            {
                if (_generateText == value)
                    return;
                _generateText = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [exclude home].
        /// </summary>
        /// <value>
        /// <c>true</c> if [exclude home]; otherwise, <c>false</c>.
        /// </value>
        public bool ExcludeHome
        {
            // These option setters save the user settings only on a real change but always raise
            // the notification so the bound control resyncs.
            get => _userSettings.ManualExcludeHome;
            set
            {
                if (_userSettings.ManualExcludeHome != value)
                {
                    _userSettings.ManualExcludeHome = value;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [exclude appointmentID reminded].
        /// </summary>
        /// <value>
        /// <c>true</c> if [exclude appointmentID reminded]; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeRemindedAppointment
        {
            get => _userSettings.ManualSmsIncludeRemindedAppointment;
            set
            {
                if (_userSettings.ManualSmsIncludeRemindedAppointment != value)
                {
                    _userSettings.ManualSmsIncludeRemindedAppointment = value;
                    _userSettings.Save();
                }

                // The summary text depends on this option, so its notification is raised as well.
                RaisePropertyChanged(nameof(ExcludeRemindedAppointmentText));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the exclude appointmentID reminded text.
        /// </summary>
        /// <value>
        /// The exclude appointmentID reminded text.
        /// </value>
        public string ExcludeRemindedAppointmentText => !IncludeRemindedAppointment
            ? ". Les rendez-vous déjà rappelés ont été exclus (cf option ci-dessus)."
            : string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether [include to be confirmed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include to be confirmed]; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeToBeConfirmed
        {
            get => _userSettings.ManualSmsIncludeToBeConfirmed;
            set
            {
                if (_userSettings.ManualSmsIncludeToBeConfirmed != value)
                {
                    _userSettings.ManualSmsIncludeToBeConfirmed = value;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [send office reminder].
        /// </summary>
        /// <value>
        /// <c>true</c> if [send office reminder]; otherwise, <c>false</c>.
        /// </value>
        public bool SendOfficeReminder
        {
            get => _userSettings.ManualSendOfficeReminder;
            set
            {
                if (_userSettings.ManualSendOfficeReminder != value)
                {
                    _userSettings.ManualSendOfficeReminder = value;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected trigger.
        /// </summary>
        /// <value>
        /// The selected trigger.
        /// </value>
        public PickerItem<MobileSmsTrigger> SelectedTrigger
        {
            // Returns null when the stored trigger matches no entry of the list, and before the
            // list is built.
            get => Trigger?.Any() == true ? Trigger.FirstOrDefault(x => x.Key == _userSettings.ManualMobileSmsTrigger) : null;
            set
            {
                if (Equals(SelectedTrigger, value))
                    return;

                // A null choice is ignored so the stored trigger is never cleared.
                if (value != null)
                {
                    _userSettings.ManualMobileSmsTrigger = value.Key;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the trigger.
        /// </summary>
        /// <value>
        /// The trigger.
        /// </value>
        public List<PickerItem<MobileSmsTrigger>> Trigger { get; }

        private IList<Appointment> _appointments;

        /// <summary>
        /// Gets or sets the visits.
        /// </summary>
        /// <value>
        /// The visits.
        /// </value>
        public IList<Appointment> Appointments
        {
            get => _appointments;
            set
            {
                if (Equals(_appointments, value))
                    return;
                _appointments = value;
                // The count and the date are derived from the list, so they are notified with it.
                RaisePropertyChanged(nameof(AppointmentsCount));
                RaisePropertyChanged(nameof(Date));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the appointments count.
        /// </summary>
        /// <value>
        /// The appointments count.
        /// </value>
        public int AppointmentsCount => Appointments?.Count() ?? 0;

        /// <summary>
        /// Gets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public string Date => Appointments?.FirstOrDefault()?.StartDateTime.ToString(" le dddd d MMMM");

        /// <summary>
        /// Initializes a new instance of the <see cref="SendRemindersViewModel"/> class.
        /// </summary>
        public SendRemindersViewModel()
        {
            _userSettings = UserSettings.Current;
            Trigger = new List<PickerItem<MobileSmsTrigger>>
            {
                new(MobileSmsTrigger.Today, "Aujourd'hui"),
                new(MobileSmsTrigger.LaunchTheDayBeforeAt19, "Demain"),
                new(MobileSmsTrigger.LaunchThe2DaysBeforeAt19, "Dans 2 jours"),
                new(MobileSmsTrigger.LaunchThe3DaysBeforeAt19, "Dans 3 jours")
            };
            Text = _userSettings.GetReminderSmsText();
            // Raises a notification for the stored trigger once the list exists, so the picker
            // shows it.
            SelectedTrigger = Trigger.FirstOrDefault(x => x.Key == _userSettings.ManualMobileSmsTrigger);
        }

        /// <summary>
        /// Initializes the asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task Initialize()
        {
            // Shows the local appointments first, then refreshes from the repositories and loads
            // again if anything was refreshed.
            await UpdateAppointments();
            await Refresh();
        }


        /// <summary>
        /// Updates the visits.
        /// </summary>
        /// <returns></returns>
        public async Task UpdateAppointments()
        {
            await Task.Run(async () =>
            {
                // Office reminders need internet; without it the list is cleared so Send refuses
                // to run.
                if (SendOfficeReminder && Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                {
                    MessageBox.SetMessage(MessageType.Warning, "Pour envoyer les rappels SMS du cabinet, vous devez être connecté à internet.");
                    Appointments = null;
                    return;
                }

                try
                {
                    IsRefreshing = true;
                    // SelectedTrigger is null when the stored trigger matches no list entry, and
                    // then .Key throws here.
                    Appointments = await SmsService.AppointmentsToRemind(SelectedTrigger.Key, IncludeRemindedAppointment, IncludeToBeConfirmed, SendOfficeReminder, ExcludeHome);
                }
                finally
                {
                    IsRefreshing = false;
                }
            });
            
        }

        /// <summary>
        /// Sends the appointment sms.
        /// </summary>
        /// <returns></returns>
        public async Task Send()
        {
            if (SendOfficeReminder && Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                MessageBox.SetMessage(MessageType.Warning, "Pour envoyer les rappels SMS du cabinet, vous devez être connecté à internet.");
                return;
            }

            // A null list means loading was blocked or has not run; an empty list still goes to
            // the service.
            if (Appointments == null)
            {
                MessageBox.SetMessage(MessageType.Warning, "Pas de rendez-vous trouvé.");
                return;
            }

            // Nothing is sent unless the SMS permissions are granted.
            if (!await SmsService.AskPermissions()) 
                return;

            try
            {
                BusyMessage = null;
                IsBusy = true;
                // Subscribed only for this send and removed in finally, so repeated sends never
                // stack handlers.
                SmsService.SmsSentProgress += SmsServiceOnSmsSentProgress;
                var logBulk = await SmsService.SendBulkSmsReminder(Appointments, SendOfficeReminder, true, SelectedTrigger.Key, Text, GenerateText);

                var resultText = string.Empty;
                // Picks the wording by count: 0 gives "Aucun SMS envoyé", plus the service message
                // when there is one; 1 gives the singular; e.g. 5 gives "5 SMS envoyés.".
                switch (logBulk.SmsSent)
                {
                    case 0:
                        resultText = string.IsNullOrEmpty(logBulk.Message) ? "Aucun SMS envoyé" : $"Aucun SMS envoyé : {logBulk.Message}";
                        break;
                    case 1:
                        resultText = "Un SMS envoyé.";
                        break;
                    default:
                        if (logBulk.SmsSent > 1)
                            resultText = $"{logBulk.SmsSent} SMS envoyés.";
                        break;
                }

                // On error the service message is shown with the count text, so for a zero count
                // it can appear twice.
                if (logBulk.HasError)
                {
                    MessageBox.SetMessage(MessageType.Error, resultText + " \n" + logBulk.Message);
                    return;
                }

                // A run that sent nothing is shown as a warning, not as information.
                MessageBox.SetMessage(logBulk.SmsSent == 0 ? MessageType.Warning : MessageType.Info, resultText);
            }
            finally
            {
                SmsService.SmsSentProgress -= SmsServiceOnSmsSentProgress;
                IsBusy = false;
            }
        }

        private void SmsServiceOnSmsSentProgress(object sender, string e)
        {
            App.InvokeOnMainThread(() => BusyMessage = e);
        }

        /// <summary>
        /// Refreshes the command.
        /// </summary>
        /// <returns></returns>
        public async Task Refresh()
        {
            try
            {
                // Both repositories refresh at the same time; appointments are reloaded if at
                // least one of them succeeded.
                var appointmentsTask = MobileUnity.Resolve<AppointmentRepository>().Refresh();
                var patientsTask = MobileUnity.Resolve<PatientRepository>().Refresh();
                await Task.WhenAll(appointmentsTask, patientsTask);

                if (appointmentsTask.Result.IsSuccess || patientsTask.Result.IsSuccess)
                {
                    await UpdateAppointments();
                }
            }
            finally
            {
                // Runs even when a refresh throws, so the progress bar is always updated.
                ShowProgressBar(false);

            }
        }
    }
}
