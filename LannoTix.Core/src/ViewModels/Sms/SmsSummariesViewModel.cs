/*
 * Runs the SMS summary screen. It fetches the patients whose appointment summaries can be texted
 * for the chosen date, physician and criteria, marks those already sent a summary, and sends one
 * formatted message per selected patient with a pause between sends. Picker choices and the
 * message text are written to UserSettings on each change. Refresh runs on a background task and
 * passes its results through SetPhyscians and ConsolidateSentDate before setting Items. SendAll
 * writes a bulk log first, then one log item per SendSms call, and finally passes the bulk log to
 * SmsTraceService.
 */
using Microsoft.Maui.Controls;
using Mobile.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using System;
using Mobile.Core.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTix.Core.ViewModels.Sms;

public class SmsSummariesViewModel : SmsSelectionViewModel<PatientAppointmentSummary>
{
    /// <summary>
    /// It has a count of one, so concurrent SendAll calls run one after another instead of
    /// overlapping.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);
    private Mobile.Core.Models.PickerItem<AppointmentSummaryCriteria> _selectedCriteria;
    private Mobile.Core.Models.PickerItem<string> _selectedPhysician;
    private List<Mobile.Core.Models.PickerItem<AppointmentSummaryCriteria>> criteria;
    private bool showDates;

    public List<Mobile.Core.Models.PickerItem<AppointmentSummaryCriteria>> Criteria
    {
        get => criteria;
        set
        {
            if (Equals(criteria, value))
            {
                return;
            }

            criteria = value;
            RaisePropertyChanged(nameof(Criteria));
        }
    }

    public Mobile.Core.Models.PickerItem<AppointmentSummaryCriteria> SelectedCriteria
    {
        get => _selectedCriteria;
        set
        {
            if (Equals(_selectedCriteria, value))
            {
                return;
            }

            _selectedCriteria = value;
            RaisePropertyChanged(nameof(SelectedCriteria));
            // The date fields are shown only for the two day-based criteria; a null selection
            // hides them.
            ShowDates = value?.Key is AppointmentSummaryCriteria.BookedThatDay or AppointmentSummaryCriteria.StartThatDay;
            // A null selection is not saved, so the stored criteria survives the assignment.
            if (value is null)
            {
                return;
            }

            UserSettings.AppointmentSummaryCriteria = value.Key;
            UserSettings.Save();
        }
    }

    public Mobile.Core.Models.PickerItem<string> SelectedPhysician
    {
        get => _selectedPhysician;
        set
        {
            if (value == _selectedPhysician)
            {
                return;
            }

            _selectedPhysician = value;
            RaisePropertyChanged(nameof(SelectedPhysician));
            if (value is null)
            {
                return;
            }

            // SetPhyscians reads this saved key to select the same physician again after the list
            // is rebuilt.
            UserSettings.AppointmentSummaryPhysician = value.Key;
            UserSettings.Save();
        }
    }

    public bool ShowDates
    {
        get => showDates;
        set
        {
            if (showDates == value)
            {
                return;
            }

            showDates = value;
            RaisePropertyChanged(nameof(ShowDates));
        }
    }


    public SmsSummariesViewModel()
    {
        // Seeds the physician picker from the stored list, so it has entries before the first
        // Refresh completes.
        var op = this.UserSettings.OfficePhysicians;
        SetPhyscians(op?.Physicians);
        Criteria = new()
        {
            new(AppointmentSummaryCriteria.Last, "Derniers patients mis à jour"),
            new(AppointmentSummaryCriteria.BookedThatDay, "Patient mis à jour ce jour"),
            new(AppointmentSummaryCriteria.StartThatDay, "Patient avec un rdv ce jour"),
            new(AppointmentSummaryCriteria.WithAppointmentThisWeek, "Patient avec un rdv cette semaine"),
            new(AppointmentSummaryCriteria.WithAppointmentNextWeek, "Patient avec un rdv la semaine prochaine"),
        };

        // Restores the saved criteria and falls back to the first entry when the saved value is
        // not in the list.
        SelectedCriteria = Criteria.FirstOrDefault(x => x.Key == UserSettings.AppointmentSummaryCriteria) ??
                            Criteria.FirstOrDefault();
        RefreshCommand = new(async () => await Refresh(true));
    }

    /// <summary>
    /// Builds picker entries from the physicians with reader access, plus a trailing office entry
    /// keyed "-1". With no list it offers a null-keyed current-physician entry and the office
    /// entry. When HasSameElements reports the keys unchanged, it returns without touching the
    /// settings or the selection. Otherwise it saves the filtered list, keeps the stored Current
    /// and replaces the picker.
    /// </summary>
    private void SetPhyscians(IEnumerable<OfficePhysician> physicians)
    {
        List<Mobile.Core.Models.PickerItem<string>> localPhysicians;
        if (physicians is null)
        {
            localPhysicians = new()
            {
                new(null, "Praticien courant"),
                new("-1", "Cabinet"),
            };
        }
        else
        {
            localPhysicians = physicians.Where(x => x.HasReaderAccess).Select(x => new Mobile.Core.Models.PickerItem<string>(x.Id, x.Name)).ToList();
            localPhysicians.Add(new("-1", "Cabinet"));
        }

        if (Physicians is null)
        {
            Physicians = localPhysicians;
        }
        else
        {
            var actualPhysicians = Physicians.Select(x => x.Key).ToList();
            var newPhysicians = localPhysicians.Select(x => x.Key).ToList();
            if (actualPhysicians.HasSameElements(newPhysicians))
            {
                return;
            }

            UserSettings.OfficePhysicians = new()
            {
                Physicians = physicians.Where(x => x.HasReaderAccess).ToList(),
                Current = UserSettings.OfficePhysicians?.Current
            };
            UserSettings.Save();
            Physicians = localPhysicians;
        }

        // Prefers the saved physician key, else the first entry. It assigns only when the key
        // differs, which avoids a second settings save through the SelectedPhysician setter.
        var phyto = Physicians.FirstOrDefault(x => x.Key == UserSettings.AppointmentSummaryPhysician) ?? Physicians.FirstOrDefault();
        if (SelectedPhysician is null)
        {
            SelectedPhysician = phyto;
            return;
        }

        if (phyto?.Key == SelectedPhysician?.Key)
        {
            return;
        }

        SelectedPhysician = phyto;
    }

    /// <summary>
    /// Reads and writes UserSettings directly, so each edit is saved at once.
    /// </summary>
    public string Text
    {
        get => this.UserSettings.LastMessageSmsSummary;
        set
        {
            if (string.Equals(Text, value, StringComparison.Ordinal))
            {
                return;
            }

            this.UserSettings.LastMessageSmsSummary = value;
            this.UserSettings.Save();
            RaisePropertyChanged(nameof(Text));
        }
    }

    /// <summary>
    /// IsRefreshing is raised here and cleared by the finally block in Refresh.
    /// </summary>
    public async Task Initialize()
    {
        IsRefreshing = true;
        await Refresh(false);
    }

    private async Task Refresh(bool force)
    {
        // The network work runs on a thread-pool task. IsRefreshing is reset on the main thread
        // after a one-second pause, whether the fetch succeeded, failed or was skipped.
        await Task.Run(async () =>
        {
            try
            {
                if (!IsConnected)
                {
                    MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Info, "Veuillez vous connecter à internet.", false);
                    Items = null;
                    return;
                }

                var appointmentWebService = MobileUnity.Resolve<IAppointmentWebService>();
                // A missing criteria selection falls back to BookedThatDay, and a null physician
                // key is passed through unchanged.
                var appointments = await appointmentWebService.SmsSummary(Date, SelectedPhysician?.Key, SelectedCriteria?.Key ?? AppointmentSummaryCriteria.BookedThatDay);
                if (!appointmentWebService.IsSuccess)
                {
                    // When the call fails, Items keeps its previous value.
                    return;
                }

                // Patients start selected only when AppConfigMobile.IsSmsApp is true.
                var summaries = appointments.Summaries.Select(x => new SelectionViewModel<PatientAppointmentSummary>(x) { IsSelected = AppConfigMobile.IsSmsApp }).ToList();
                summaries.ForEach(x => x.SetPhoneNumber(x.Info.Patient.PhoneNumbers));
                SetPhyscians(appointments.Physicians);

                var ids = summaries.Select(x => x.Info.PatientId).ToArray();
                var logs = await SmsLogRepository.SmsLogItems(ids, SmsType.Summary);
                // Marks patients that already have Summary log entries, so Items is set only after
                // their sent state is filled in.
                ConsolidateSentDate(summaries, (x, item) => x.PatientId == item.Info.PatientId, logs);
                Items = summaries;
            }
            finally
            {
                await Task.Delay(1000);
                App.InvokeOnMainThread(() => IsRefreshing = false);
            }
        });
    }

    public async Task SendAll()
    {
        if(!await LannoTix.Core.Helpers.SmsService.AskPermissions())
        {
            return;
        }

        FeedBack = string.Empty;
        // The permission prompt and the FeedBack reset happen before waiting, so a second caller
        // is not held up by a send that is still running.
        await _semaphore.WaitAsync();
        try
        {
            IsRunning = true;
            if (!SmsService.CanSendSms())
            {
                MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Error, "Cet appareil ne semble pas pouvoir envoyer de SMS.", false);
                return;
            }

            if (string.IsNullOrEmpty(Text))
            {
                MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Info, "Veuillez saisir un message à envoyer.", false);
                return;
            }

            FeedBack = "Envoi en cours";
            
            // Only selected patients with a phone number are messaged. A null Items gives an empty
            // list, and a bulk log with zero counts is still recorded.
            var patients = Items?.Where(x => x.IsSelected && x.HasPhone).ToList() ?? new List<SelectionViewModel<PatientAppointmentSummary>>();
            var isForOffice = SelectedPhysician?.Key == "-1";
            var physicianName = isForOffice ? null : SelectedPhysician?.DisplayValue;
            // Both counts are the planned number of recipients, fixed before any message goes out.
            var smsBulkLog = new SmsBulkLog
            {
                AppointmentCount = patients.Count,
                SmsSent = patients.Count,
                Date = DateTime.Now.ToUnspecified(),
                IsForOffice = isForOffice,
                Type = SmsType.Summary,
                CalendarDate = Date,
                IsManual = true,
                PhysicianName = physicianName,
                PhysicianId = isForOffice ? null : SelectedPhysician?.Key,
                Text = Text
            };
            // The bulk log is added before sending so that each SmsLogItem created in SendSms can
            // reference it.
            await SmsLogRepository.Add(smsBulkLog);

            // DelayBetweenSms is in seconds: 3 gives 3000 ms, 0 gives no pause, and a negative
            // value gives 1000 ms.
            var delay = UserSettings.DelayBetweenSms >= 0 ? UserSettings.DelayBetweenSms * 1000 : 1000;

            for (var index = 0; index < patients.Count; index++)
            {
                var vm = patients[index];
                await SendSms(vm, physicianName, smsBulkLog);
                FeedBack = $"Envoi en cours : {index + 1}/{patients.Count}\nNe quittez pas l'application.";
                // The pause comes only between messages, so four patients mean three waits.
                if (index < patients.Count - 1)
                {
                    await Task.Delay(delay);
                }
            }
            
            FeedBack = $"Messages envoyés";
            // The one-second delay starts alongside the trace upload, so the method lasts at least
            // one more second after the final feedback is set.
            var t = Task.Delay(1000);
            await SmsTraceService.Send(smsBulkLog);
            await t;
        }
        finally
        {
            IsRunning = false;
            _semaphore.Release();
        }
    }

    /// <summary>
    /// Formats the message with the patient's appointments, hands it to the device SMS service and
    /// marks the row as sent now. It returns the task that stores a log item tied to smsBulkLog,
    /// which stays null when no bulk log is passed in.
    /// </summary>
    public Task SendSms(SelectionViewModel<PatientAppointmentSummary> selectionViewModel, string physicianName = null, SmsBulkLog smsBulkLog = null)
    {
        var phoneNumber = selectionViewModel.ReminderPhone.ToPhone();
        var smsText = LannoTix.Core.Helpers.SmsService.FormatSmsText(selectionViewModel.Info.Appointments, Text);
        SmsService.SendSms(phoneNumber, smsText);
        selectionViewModel.IsSent = true;
        selectionViewModel.SentDate = DateTime.Now;

        var logItem = new SmsLogItem(DateTime.Now, smsBulkLog, selectionViewModel.Info.PatientId, phoneNumber, physicianName)
        {
            SmsType = SmsType.Summary,
            IsSuccess = true
        };
        return SmsLogRepository.Add(logItem);
    }
}
