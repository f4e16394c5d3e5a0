/*
 * A base class for SMS screens that list selectable recipients for a chosen date. It resolves the
 * settings, the log repository and the device SMS service once at construction, and holds the item
 * list and the picker options. It also offers bulk selection and can mark items as already
 * messaged from stored log entries. Subclasses build their items, call ConsolidateSentDate on them
 * and then publish them through Items.
 */
using Microsoft.Maui.Controls;
using Mobile.Core.Extensions;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using System;
using Mobile.Core.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace LannoTix.Core.ViewModels.Sms;

public class SmsSelectionViewModel<T> : PageViewModelBase
{
    protected readonly UserSettings UserSettings;
    protected readonly SmsLogsRepository SmsLogRepository;
    protected readonly IDeviceSmsService SmsService;
    private DateTime date;
    private List<SelectionViewModel<T>> items;
    private List<Mobile.Core.Models.PickerItem<string>> physicians;
    private Command refreshCommand;
    private bool isRunning;
    private string feedBack;

    public DateTime Date
    {
        get => date;
        set
        {
            // DateTime.Equals compares ticks, so a change in the time of day, and not only in the
            // day, counts as a new value.
            if (DateTime.Equals(date, value))
            {
                return;
            }

            date = value;
            RaisePropertyChanged(nameof(Date));
        }
    }

    public List<SelectionViewModel<T>> Items
    {
        get => items;
        set
        {
            if (Equals(items, value))
            {
                return;
            }

            items = value;
            RaisePropertyChanged(nameof(Items));
        }
    }

    public List<Mobile.Core.Models.PickerItem<string>> Physicians
    {
        get => physicians;
        set
        {
            if (Equals(physicians, value))
            {
                return;
            }

            physicians = value;
            RaisePropertyChanged(nameof(Physicians));
        }
    }

    public Command RefreshCommand
    {
        get => refreshCommand;
        set
        {
            if (Equals(refreshCommand, value))
            {
                return;
            }

            refreshCommand = value;
            RaisePropertyChanged(nameof(RefreshCommand));
        }
    }

    public bool IsRunning
    {
        get => isRunning;
        set
        {
            if (isRunning == value)
            {
                return;
            }

            isRunning = value;
            RaisePropertyChanged(nameof(IsRunning));
        }
    }

    public string FeedBack
    {
        get => feedBack;
        set
        {
            if (string.Equals(feedBack, value, StringComparison.Ordinal))
            {
                return;
            }

            feedBack = value;
            RaisePropertyChanged(nameof(FeedBack));
        }
    }

    protected SmsSelectionViewModel()
    {
        UserSettings = UserSettings.Current;
        // Starts at the current moment, including the time of day.
        Date = DateTime.Now;
        SmsLogRepository = MobileUnity.Resolve<SmsLogsRepository>();
        SmsService = MobileUnity.Resolve<IDeviceSmsService>();
    }

    /// <summary>
    /// Marks each non-null item that matches at least one log entry as sent, using the latest
    /// ReminderDate among its matches. Items with no match keep their state. For example, matching
    /// entries at 09:00 and 14:30 give SentDate 14:30. The selector decides which entries belong to
    /// an item, and logItems is enumerated again for every item.
    /// </summary>
    protected void ConsolidateSentDate(List<SelectionViewModel<T>> items, Func<SmsLogItem, SelectionViewModel<T>, bool> selector,
        IEnumerable<SmsLogItem> logItems)
    {
        // With no log entries nothing can match, so the loop over items is skipped.
        if (!logItems.Any())
        {
            return;
        }

        foreach (var item in items.Where(x => x is not null))
        {
            if(logItems.Where(x => selector(x, item)).ToArray().Any())
            {
                var log = logItems.Where(x => selector(x, item)).OrderByDescending(x => x.ReminderDate).First();
                item.IsSent = true;
                item.SentDate = log.ReminderDate;
            }
        }
    }
    /// <summary>
    /// A null Items does nothing, and null entries inside the list are skipped.
    /// </summary>
    public void CheckAllItems(bool isChecked)
    {
        if (Items is null)
        {
            return;
        }

        foreach (var item in Items.Where(x => x is not null))
        {
            item.IsSelected = isChecked;
        }
    }

    /// <summary>
    /// Items are asked to re-announce their date only when at least one has a SentDate other than
    /// default(DateTime). A null Items makes the Any check null, which is not true, so it also
    /// returns.
    /// </summary>
    public void RefreshDates()
    {
        var defaultDatetime = default(DateTime);
        if (Items?.Any(x => x.SentDate != defaultDatetime) != true)
        {
            return;
        }

        Items.ForEach(x => x.RaiseDatePropertyUpdate());
    }
}
