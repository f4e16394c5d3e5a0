/*
 * Selects appointments that need an SMS reminder and sends them from the device, recording each
 * run in SMS logs. AppointmentsToRemind turns a trigger into a one-day window with GetStartDate.
 * It fetches candidates from the local database or from the office web service, drops those
 * already found in reminder logs, and sorts them by physician and time. SendBulkSmsReminder then
 * trims the batch, checks that the device is ready, and hands off to SendBulkSms, which sends one
 * message per appointment with a pause between sends and writes an SmsLogItem for each. The
 * FormatSmsText overloads fill the placeholders in message templates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Services;

namespace LannoTix.Core.Helpers
{
    public static class SmsService
    {
        /// <summary>
        /// Raised once per appointment in SendBulkSms with a null sender and text such as "3/10",
        /// meaning the 1-based position over the batch size.
        /// </summary>
        public static event EventHandler<string> SmsSentProgress;

        /// <summary>
        /// Takes every criterion from the saved user settings and passes false for
        /// includeRemindedAppointment, so appointments already reminded are left out.
        /// </summary>
        public static async Task<IList<Appointment>> AppointmentsToRemindFromService()
        {
            var settings = UserSettings.Current;
            return await AppointmentsToRemind(settings.MobileSmsTrigger, false, settings.SmsIncludeToBeConfirmed, settings.SendOfficeReminder, settings.SmsExcludeHome);
        }

        /// <summary>
        /// The window runs from the trigger's start date to exactly one day later. The office path
        /// queries the server by trigger and uses the window only to look up reminder logs, while
        /// the local path filters by the window directly. Home visits are dropped after fetching
        /// when excludeHome is set.
        /// </summary>
        public static async Task<IList<Appointment>> AppointmentsToRemind(MobileSmsTrigger trigger, bool includeRemindedAppointment, bool includeToBeConfirmed, bool sendForOffice, bool excludeHome)
        {
            var minDate = GetStartDate(trigger);
            var maxDate = minDate.AddDays(1);

            // get appointments depending of trigger
            IEnumerable<Appointment> allAppointments;
            if (sendForOffice)
            {
                allAppointments = await GetAppointmentsForOffice(trigger, includeRemindedAppointment, includeToBeConfirmed, minDate, maxDate);
            }
            else
            {
                allAppointments = await GetLocalAppointments(includeRemindedAppointment, includeToBeConfirmed, minDate, maxDate);
            }
            
            if (excludeHome)
            {
                allAppointments = allAppointments.Where(x => !x.IsAtHome);
            }

            // order by doctor and date
            return allAppointments.OrderBy(x => x.PhysicianId).ThenBy(x => x.StartDateTime).ToList();
        }

        /// <summary>
        /// Counts days ahead from midnight today, so both day-before triggers give D+1 at 00:00 for
        /// a run at any hour of day D. Today uses the current moment instead of midnight, so its
        /// window covers the next 24 hours. Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime GetStartDate(MobileSmsTrigger trigger)
        {
            DateTime startDate;
            DateTime today = DateTime.Now.Date;
            switch (trigger)
            {
                case MobileSmsTrigger.LaunchTheDayBeforeFrom8:
                case MobileSmsTrigger.LaunchTheDayBeforeAt19:
                    startDate = today.AddDays(1);
                    break;
                case MobileSmsTrigger.LaunchThe2DaysBeforeAt19:
                    startDate = today.AddDays(2);
                    break;
                case MobileSmsTrigger.LaunchThe3DaysBeforeAt19:
                    startDate = today.AddDays(3);
                    break;
                case MobileSmsTrigger.Today:
                    startDate = DateTime.Now;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(trigger), trigger, null);
            }

            return startDate;
        }

        /// <summary>
        /// Requests both the phone-state and the SMS permissions before checking either result, so
        /// the user is asked for each even when the first is refused. The French alert appears when
        /// either one is missing.
        /// </summary>
        public static async Task<bool> AskPermissions()
        {
            bool hasPhoneStatePermission =
                await MobileUnity.Resolve<IDeviceSmsService>().RequestPhoneStatePermission();

            bool hasSendSmsPermission = await NavigationService.RequestPermission<Permissions.Sms>();
            bool hasPermissions = hasSendSmsPermission && hasPhoneStatePermission;
            if (!hasPermissions)
            {
                await NavigationService.ShowAlert("Autorisation requise", "Vous devez autoriser l'application à envoyer des SMS.", "Ok");
            }

            return hasPermissions;
        }

        /// <summary>
        /// Both bounds are inclusive. Only confirmed appointments qualify, plus to-be-confirmed
        /// ones if requested, and private ones are excluded. The HasSentReminder flag is checked
        /// here as well as in the reminder logs below.
        /// </summary>
        private static async Task<IEnumerable<Appointment>> GetLocalAppointments(bool includeRemindedAppointment, bool includeToBeConfirmed, DateTime minDate, DateTime maxDate)
        {
            var appointments = await DbAccessor.Current.GetAllAsync<Appointment>(x =>
                x.StartDateTime >= minDate && x.StartDateTime <= maxDate
                &&
                (x.Status == AppointmentStatus.Confirmed || (includeToBeConfirmed && x.Status == AppointmentStatus.ToBeConfirmed))
                && !x.IsPrivate
                && (!x.HasSentReminder || includeRemindedAppointment)
                );
            // A second pass against the SMS logs also drops appointments whose reminder appears in
            // the logs even though their stored flag was not set.
            appointments = await ExcludeRemindedAppointments(includeRemindedAppointment, minDate, maxDate, appointments.ToList());

            foreach (var appointment in appointments)
            {
                // Resolves each appointment's phone in local mode (false) before the list is
                // returned.
                await appointment.SetPhoneNumber(false);
            }

            return appointments;
        }

        private static async Task<IEnumerable<Appointment>> GetAppointmentsForOffice(
            MobileSmsTrigger trigger, bool includeRemindedAppointment, bool includeToBeConfirmed,
            DateTime minDate, DateTime maxDate)
        {
            // IsSuccess is read from the service instance after the call, so the same resolved
            // instance serves both the call and the check. A failed call yields an empty list
            // rather than an error.
            var service = MobileUnity.Resolve<IAppointmentWebService>();
            var result = await service.SmsForOffice(trigger, includeToBeConfirmed);
            if (!service.IsSuccess)
            {
                return new List<Appointment>();
            }

            var appointments = await result.ToAppointments();
            appointments = await ExcludeRemindedAppointments(includeRemindedAppointment, minDate, maxDate, appointments);

            // AppointmentsToRemind sorts this result again by the same keys.
            return appointments.OrderBy(x => x.PhysicianId).ThenBy(x => x.StartDateTime);
        }

        /// <summary>
        /// Keeps appointments that have no reminder log in the window, or keeps all of them when
        /// includeRemindedAppointment is true. Either way, any appointment found in the logs is
        /// flagged HasSentReminder, including the ones that are kept.
        /// </summary>
        private static async Task<List<Appointment>> ExcludeRemindedAppointments(bool includeRemindedAppointment, DateTime minDate, DateTime maxDate, List<Appointment> officeAppointments)
        {
            var cleanList = new List<Appointment>();
            // Loaded once for the whole window and then searched by appointment Id, so the cost
            // grows with the number of appointments times the number of log entries.
            var remindedSms = await MobileUnity.Resolve<SmsLogsRepository>().SmsLogItems(minDate, maxDate, SmsType.Reminder);
            foreach (var officeAppointment in officeAppointments)
            {
                var remindedSmsOne = remindedSms.FirstOrDefault(x => x.AppointmentId == officeAppointment.Id);
                if (remindedSmsOne == null || includeRemindedAppointment)
                {
                    cleanList.Add(officeAppointment);
                }

                if (remindedSmsOne != null)
                {
                    officeAppointment.HasSentReminder = true;
                }
            }

            return cleanList;
        }

        /// <summary>
        /// Creates and stores an SmsBulkLog before any check, so every run leaves a record even
        /// when it stops early. Each failed precondition sets a French message and returns, and the
        /// finally block then saves the final state and sends the trace.
        /// </summary>
        public static async Task<SmsBulkLog> SendBulkSmsReminder(IList<Appointment> appointments, bool isForOffice, bool isManual, MobileSmsTrigger trigger, string text = null, bool forceGenerate = false)
        {
            var now = DateTime.Now;

            var settings = UserSettings.Current;
            // Splitting applies only to automatic runs whose batch is larger than a positive
            // SmsBulkLength. With a length of 20 and 35 appointments, 20 are kept and the other 15
            // are not sent in this call.
            if (settings.SplitSmsBulk && settings.SmsBulkLength > 0 && settings.SmsBulkLength < appointments.Count() && !isManual)
            {
                if (settings.SendOfficeReminder)
                {
                    var simMapping = settings.SmsSimMapping;
                    // In office mode, physicians mapped to SIM -1 are removed before the batch is
                    // cut, and then the earliest appointments by start time fill it. A physician
                    // with no mapping entry gives null, which is not -1, so their appointments
                    // stay in.
                    appointments = appointments
                        .Where(x => simMapping == null ||
                                    simMapping.FirstOrDefault(y => y.ApplicationUserId == x.PhysicianId)?.SimNb !=
                                    -1)
                        .OrderBy(x => x.StartDateTime)
                        .Take(settings.SmsBulkLength)
                        .ToList();
                }
                else
                {
                    // The first SmsBulkLength entries are kept in their incoming order, and only
                    // those are then sorted by start time.
                    appointments = appointments
                        .Take(settings.SmsBulkLength)
                        .OrderBy(x => x.StartDateTime)
                        .ToList();
                }
            }

            var smsBulkLog = new SmsBulkLog
            {
                AppointmentCount = appointments.Count(),
                Date = now.ToUnspecified(),
                IsForOffice = isForOffice,
                Type = SmsType.Reminder,
                IsManual = isManual,
                CalendarDate = GetStartDate(trigger)
            };

            var smsLogRepository = MobileUnity.Resolve<SmsLogsRepository>();
            var stackTrace = string.Empty;

            try
            {
                // Added first so that the Update in the finally block works on a record that was
                // already stored.
                await smsLogRepository.Add(smsBulkLog);

                if (!appointments.Any())
                {
                    smsBulkLog.Message = "Pas de rendez-vous trouvé";
                    return smsBulkLog;
                }

                var smsService = MobileUnity.Resolve<IDeviceSmsService>();
                if (!smsService.CanSendSms())
                {
                    smsBulkLog.Message = "Cet appareil ne semble pas pouvoir envoyer de SMS.";
                    return smsBulkLog;
                }

                if (!smsService.HasReadPhoneStatePermission())
                {
                    smsBulkLog.Message = "Vous devez autoriser l'application à lire l'état du téléphone";
                    return smsBulkLog;
                }

                // The SMS permission is only checked here, not requested; AskPermissions is the
                // method that prompts the user.
                if (await Permissions.CheckStatusAsync<Permissions.Sms>() != PermissionStatus.Granted)
                {
                    smsBulkLog.Message = "Vous devez autoriser l'application à envoyer des SMS";
                    return smsBulkLog;
                }

                if (smsService.IsAirPlaneOn())
                {
                    smsBulkLog.Message = "Votre appareil est en mode avion.";
                    return smsBulkLog;
                }

                if (!smsService.HasSignal())
                {
                    smsBulkLog.Message = "Le signal est trop faible pour envoyer les SMS.";
                    return smsBulkLog;
                }

                await SendBulkSms(appointments, now, smsBulkLog, smsService, text, isManual, forceGenerate);
            }
            catch (Exception ex)
            {
                // Any exception becomes the run's message, and its stack trace is kept for the
                // trace report.
                smsBulkLog.Message = "Exception : " + ex.Message;
                stackTrace = ex.StackTrace;
            }
            finally
            {
                await smsLogRepository.Update(smsBulkLog);

                // The stack trace is appended after Update, so it goes to SmsTraceService.Send but
                // not into the Update call.
                smsBulkLog.Message += stackTrace;
                await SmsTraceService.Send(smsBulkLog);
            }

            return smsBulkLog;
        }

        /// <summary>
        /// Walks the batch in order: for each appointment it resolves a phone, builds the message,
        /// sends it and logs the outcome. The sent and failure counts are written to smsBulkLog
        /// only at the end.
        /// </summary>
        private static async Task SendBulkSms(IList<Appointment> appointments, DateTime now, SmsBulkLog smsBulkLog,
            IDeviceSmsService deviceSmsService, string smsText, bool isManual = false, bool forceGenerate = false)
        {
            var smsSent = 0;
            var phoneNotFoundCount = 0;
            var settings = UserSettings.Current;

            // Milliseconds with a floor of one second: a setting of 0 or less gives 1000, and a
            // setting of 5 gives 5000.
            var delay = Math.Max(1, settings.DelayBetweenSms) * 1000;
            var smsLogRepository = MobileUnity.Resolve<SmsLogsRepository>();
            // Stays null unless office reminders are on. A null mapping makes simNb null below, so
            // every appointment is sent with the default SIM.
            List<SmsSimMapping> simMapping = null;
            if (settings.SendOfficeReminder)
            {
                simMapping = settings.SmsSimMapping;
            }

            appointments.SetOfficeNames();

            for (var index = 0; index < appointments.Count; index++)
            {
                var appointment = appointments[index];
                SmsSentProgress?.Invoke(null, $"{index + 1}/{appointments.Count}");

                var simNb = simMapping?.FirstOrDefault(x => x.ApplicationUserId == appointment.PhysicianId)?.SimNb;
                // A mapping of -1 skips the appointment entirely, with no log item and no change
                // to the counters. A null simNb passes, because null != -1 is true.
                if (simNb != -1)
                {
                    // A non-empty ReminderPhone takes priority. Otherwise the phone is resolved
                    // now, in office or local mode to match the bulk log.
                    var selectedPhone = !string.IsNullOrEmpty(appointment.ReminderPhone) ? appointment.ReminderPhone : (await appointment.SetPhoneNumber(smsBulkLog.IsForOffice))?.Phone;
                    var smsLogItem = new SmsLogItem(now, smsBulkLog, appointment, selectedPhone)
                    {
                        SmsType = SmsType.Reminder
                    };

                    // Missing numbers and non-mobile numbers are both recorded as failures and
                    // counted.
                    if (selectedPhone == null || !selectedPhone.IsMobilePhone())
                    {
                        smsLogItem.IsSuccess = false;
                        smsLogItem.ErrorMessage = "Pas de téléphone portable trouvé";
                        phoneNotFoundCount++;
                    }
                    else
                    {
                        smsLogItem.IsSuccess = true;
                        appointment.HasSentReminder = true;
                        appointment.ReminderDate = now;

                        // The text is built for each appointment because the template choice
                        // depends on its status and the placeholders depend on its fields.
                        var sms = FormatSmsTextByStatus(appointment, smsText, isManual, forceGenerate);

                        Exception exception = null;
                        try
                        {
                            // simNb is null or a mapped index here. Because null >= 0 is false,
                            // unmapped physicians use the overload without a SIM number.
                            if (simNb >= 0)
                            {
                                deviceSmsService.SendSms(selectedPhone.ToPhone(), sms, simNb.Value);
                            }
                            else
                            {
                                deviceSmsService.SendSms(selectedPhone.ToPhone(), sms);
                            }

                            smsSent++;

                            // The pause is skipped after the last item. It is also skipped
                            // whenever SendSms throws, because it comes after the send in the same
                            // try block.
                            if (index < appointments.Count - 1)
                            {
                                await Task.Delay(delay);
                            }
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                            smsLogItem.IsSuccess = false;
                            smsLogItem.ErrorMessage = "Erreur sms " + ex.Message;
                            // Send errors increment the same counter as missing phones, so the
                            // final message's count covers both cases.
                            phoneNotFoundCount++;
                        }

                        if (exception != null)
                        {
                            await LogHelper.ReportErrorOrSave(exception);
                        }
                    }


                    smsLogItem.Subject = appointment.Subject;
                    smsLogItem.Status = appointment.Status;
                    smsLogItem.StartDateTime = appointment.StartDateTime;

                    // Office appointments are not written to the local database; the log item
                    // carries the physician name instead. Local appointments are saved on every
                    // pass, together with any HasSentReminder and ReminderDate set above.
                    if (smsBulkLog.IsForOffice)
                    {
                        smsLogItem.PhysicianName = appointment.PhysicianName;
                        smsLogItem.IsOffice = true;
                    }
                    else
                    {
                        await DbAccessor.Current.UpdateAsync(appointment);
                    }

                    await smsLogRepository.Add(smsLogItem);
                }
            }

            // A single failure uses the singular sentence; two or more use the counted one, for
            // example "3 patients n'ont pas de téléphone portable enregistré."
            if (phoneNotFoundCount > 0)
            {
                smsBulkLog.HasError = true;
                smsBulkLog.Message = phoneNotFoundCount > 1
                    ? $"{phoneNotFoundCount} patients n'ont pas de téléphone portable enregistré."
                    : "Un patient n'a pas de téléphone portable enregistré.";
            }

            smsBulkLog.SmsSent = smsSent;
        }

        /// <summary>
        /// An empty template is replaced by the suggestion text when the appointment is still to be
        /// confirmed or cancelled, and by the reminder text otherwise. A supplied template is
        /// swapped for a generated message only when forceGenerate is true. Placeholders are filled
        /// last in every case.
        /// </summary>
        private static string FormatSmsTextByStatus(Appointment appointment, string templateText, bool isManual = false, bool forceGenerate = false)
        {
            if (string.IsNullOrEmpty(templateText))
            {
                if (appointment.Status == AppointmentStatus.ToBeConfirmed || appointment.Status == AppointmentStatus.ToBeCancelled)
                {
                    templateText = UserSettings.Current.GetSuggestionSmsText(isManual, forceGenerate);
                }
                else
                {
                    templateText = UserSettings.Current.GetReminderSmsText(isManual, appointment, forceGenerate);
                }
            }
            else if (forceGenerate)
            {
                templateText = UserSettings.Current.GenerateMessage();
            }

            return FormatSmsText(appointment, templateText);
        }

        /// <summary>
        /// Builds a block with one line per appointment, earliest first, formatted with the current
        /// culture and capped at 14 lines. With 20 summaries it lists 14 and adds "encore 6 à
        /// suivre...". The block replaces every %%r in message, or is appended when there is none.
        /// A null message yields just the block, which starts with a newline.
        /// </summary>
        public static string FormatSmsText(IEnumerable<IAppointmentSummary> appointmentSummaries, string message)
        {
            var appointments = appointmentSummaries.OrderBy(x => x.StartDateTime);
            var dateString = "\n";
            var maxAppointmentCountInSms = 14;

            var appointmentCount = appointmentSummaries.Count();
            IEnumerable<IAppointmentSummary> selectedAppointments = appointments;
            if (appointmentCount > maxAppointmentCountInSms)
            {
                selectedAppointments = appointments.Take(maxAppointmentCountInSms);
            }

            foreach (var appointment in selectedAppointments)
            {
                dateString += appointment.StartDateTime.ToString("dddd d MMM à H:mm") + "\n";
            }

            if (appointmentCount > maxAppointmentCountInSms)
            {
                dateString += $"encore {appointmentCount - maxAppointmentCountInSms} à suivre...\n";
            }

            string finalMessage;
            if (!string.IsNullOrEmpty(message) && message.Contains("%%r"))
            {
                finalMessage = message.Replace("%%r", dateString);
            }
            else
            {
                finalMessage = message + dateString;
            }

            return finalMessage;
        }

        /// <summary>
        /// Uses French formatting regardless of the device culture: an appointment at 9:05 gives
        /// "9h05" for %%h, and %%d puts the French weekday, day number and full month name before
        /// "à 9h05".
        /// </summary>
        public static string FormatSmsText(this Appointment appointment, string initialText)
        {
            var dateString = appointment.StartDateTime.ToString("dddd d MMMM à H\\hmm", new CultureInfo("FR-fr"));
            var heureString = appointment.StartDateTime.ToString("H\\hmm", new CultureInfo("FR-fr"));
            // initialText must not be null, because Replace is called on it directly.
            var message = initialText.Replace("%%d", dateString);
            message = message.Replace("%%h", heureString);
            // %%c and %%p are looked up in initialText. A null OfficeName or PhysicianName removes
            // the token, because string.Replace treats a null replacement as empty.
            if (initialText.Contains("%%c"))
            {
                message = message.Replace("%%c", appointment.OfficeName);
            }

            if (initialText.Contains("%%p"))
            {
                message = message.Replace("%%p", appointment.PhysicianName);
            }

            return message;
        }
    }
}
