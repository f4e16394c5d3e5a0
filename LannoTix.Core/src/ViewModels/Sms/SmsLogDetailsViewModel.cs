/*
 * Loads one bulk SMS log and its per-recipient items by id for a details screen, with a display
 * label for the log's type and a flag for whether appointment details apply. Initialize must run
 * before the values are bound, and each property raises change notification only when its value
 * changes.
 */
using Mobile.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Core.ViewModels.Sms;

public class SmsLogDetailsViewModel : ViewModelBase
{   
    private SmsBulkLog smsBulkLog;
    private IEnumerable<SmsLogItem> traces;
    private bool showAppointmentInfo;
    private string logType;

    public SmsBulkLog SmsBulkLog
    {
        get => smsBulkLog;
        set
        {
            if (Equals(smsBulkLog, value))
            {
                return;
            }

            smsBulkLog = value;
            RaisePropertyChanged(nameof(SmsBulkLog));
        }
    }

    public IEnumerable<SmsLogItem> Traces
    {
        get => traces;
        set
        {
            if (Equals(traces, value))
            {
                return;
            }

            traces = value;
            // Date has no backing field and is computed from Traces, so it is announced whenever
            // Traces is replaced.
            RaisePropertyChanged(nameof(Date));
            RaisePropertyChanged(nameof(Traces));

        }
    }

    /// <summary>
    /// Takes the first item's appointment start and formats it as the full weekday, the unpadded
    /// day and the full month name in the current culture. It yields null when there are no items
    /// or that item has no appointment.
    /// </summary>
    public string Date => Traces?.FirstOrDefault()?.Appointment?.StartDateTime.ToString("dddd d MMMM");

    public bool ShowAppointmentInfo
    {
        get => showAppointmentInfo;
        set
        {
            if (showAppointmentInfo == value)
            {
                return;
            }

            showAppointmentInfo = value;
            RaisePropertyChanged(nameof(ShowAppointmentInfo));
        }
    }

    public string LogType
    {
        get => logType;
        set
        {
            if (string.Equals(logType, value, StringComparison.Ordinal))
            {
                return;
            }

            logType = value;
            RaisePropertyChanged(nameof(LogType));
        }
    }

    public async Task Initialize(int id)
    {
        var repository = MobileUnity.Resolve<SmsLogsRepository>();
        SmsBulkLog = await repository.SmsBulkLog(id);
        // Appointment info is hidden only for AllPatients and Summary logs; Reminder and ByDay
        // logs show it.
        ShowAppointmentInfo = SmsBulkLog.Type is not (SmsType.AllPatients or SmsType.Summary);
        // Any other SmsType throws here, after SmsBulkLog is already set but before Traces is
        // loaded.
        LogType = SmsBulkLog.Type switch
        {
            SmsType.Reminder => "Rappel SMS",
            SmsType.ByDay => "SMS à tous les patients d'une journée",
            SmsType.AllPatients => "SMS à tous les patients",
            SmsType.Summary => "Récapitulatif par SMS",
            _ => throw new ArgumentOutOfRangeException()
        };

        Traces = await repository.SmsLogItems(id);
    }
}
