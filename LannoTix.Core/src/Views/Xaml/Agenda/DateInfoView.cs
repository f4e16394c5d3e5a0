/*
 * Renders one agenda day from a DateInfo as a grid cell: the weekday and date text, a count badge,
 * and a background colour for selection, holiday or weekend. SetDateInfo is the entry point. The
 * constructor calls it with width 0, and every later Width change calls it again, so the text
 * layout follows the cell's size class. The view subscribes to the DateInfo's PropertyChanged, so
 * changes to Stats, AppointmentStatus or IsSelected update the badge or the colour on the main
 * thread. A tap raises Tapped with the current DateInfo.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Views.UserControls;
using System;
using System.ComponentModel;

namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class DateInfoView : Grid
{
    private DateInfo _dateInfo;
    /// <summary>
    /// True once the badge has been given its colour. SetBadge reads it to avoid recolouring when
    /// only the count changes, and clears it when the count drops to zero.
    /// </summary>
    private bool _isBadgeVisible;
    public event TappedHandler Tapped;

    public delegate void TappedHandler(DateInfo dateInfo);

    public DateInfoView(DateInfo dateInfo)
    {
        InitializeComponent();
        // Width 0 maps to the small format until the first Width change arrives.
        SetDateInfo(dateInfo, 0);
    }
        
    protected override void OnPropertyChanged(string propertyName = null)
    {
        // Passing the same DateInfo takes the same-date branch in SetDateInfo, so only the day
        // name is redrawn for the new size class.
        if (propertyName == nameof(Width)) SetDateInfo(_dateInfo, Width);
        base.OnPropertyChanged(propertyName);
    }

    public void SetDateInfo(DateInfo dateInfo, double width)
    {
        // The format is computed on the calling thread, before the UI work is dispatched.
        var format = GetScreenFormat(width);
        App.InvokeOnMainThread(() =>
        {
            // When a DateInfo is already shown, the day name is always refreshed. If the new one
            // has the same date and the same IsFromViewModel flag, only a selection change is
            // applied, and the binding context and badge are kept. Otherwise the old subscription
            // is dropped before the full rebuild.
            if (_dateInfo != null)
            {
                SetDayName(dateInfo, format);
                if ((dateInfo.DateTime.Date == _dateInfo.DateTime.Date) && (dateInfo.IsFromViewModel == _dateInfo.IsFromViewModel))
                {
                    if (dateInfo.IsSelected != _dateInfo.IsSelected)
                    {
                        _dateInfo = dateInfo;
                        SetBackgroundColor();
                    }
                    return;
                }
                _dateInfo.PropertyChanged -= DateInfoOnPropertyChanged;
            }
            _dateInfo = dateInfo;
            BindingContext = dateInfo;
            SetDayName(dateInfo, format);
            SetBadge();
            SetBackgroundColor();
        });
        // Removing the handler before adding it keeps a single handler when the same DateInfo is
        // passed again, as happens on each Width change.
        dateInfo.PropertyChanged -= DateInfoOnPropertyChanged;
        dateInfo.PropertyChanged += DateInfoOnPropertyChanged;
    }

    public DateInfo DateInfo => _dateInfo;

    private void DateInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DateInfo.Stats))
            App.InvokeOnMainThread(() => SetBadge());
        else if (e.PropertyName == nameof(DateInfo.AppointmentStatus))
            App.InvokeOnMainThread(() => SetBadge(true));
        else if (e.PropertyName == nameof(DateInfo.IsSelected))
            App.InvokeOnMainThread(SetBackgroundColor);
    }

    /// <summary>
    /// Widths up to 60 give S, widths above 60 up to 117 give M, and wider widths give L. For
    /// example, 90 gives M.
    /// </summary>
    private static ScreenFormat GetScreenFormat(double width) => width switch
    {
        <= 60 => ScreenFormat.S,
        <= 117 => ScreenFormat.M,
        _ => ScreenFormat.L
    };

    public void SetDayName(DateInfo dateInfo, double width)
    {
        var format = GetScreenFormat(width);
        SetDayName(dateInfo, format);
    }

    /// <summary>
    /// S stacks the weekday initial, the day and the month or year, centred across both columns,
    /// and leaves Col1 empty. M and L put the day number in Col1 and the weekday, month and
    /// non-current year in the right panel. L uses full names and M uses abbreviations.
    /// </summary>
    private void SetDayName(DateInfo dateInfo, ScreenFormat format)
    {
        var date = dateInfo.DateTime;
        string week;

        switch (format)
        {
            case ScreenFormat.S:
                SetFormatS();
                RightPanel.HorizontalOptions = LayoutOptions.Center;
                // Year 1 is the year of a default DateTime. All lines are cleared, and the check
                // at the end leaves Line1 empty.
                if (date.Year == 1)
                {
                    Line1.Text = null;
                    Line2.Text = null;
                    Line3.Text = null;
                }
                else if (date.Year != DateTime.Now.Year)
                {
                    // Another year shows the day and two-digit month, joined by the culture's date
                    // separator, above the year.
                    Line2.Text = $"{date:d/MM}";
                    Line3.Text = $"{date:yyyy}";
                }
                else if (date.Month != DateTime.Now.Month)
                {
                    Line2.Text = $"{date.Day}";
                    Line3.Text = $"{date:MMM}";
                }
                else
                {
                    Line2.Text = $"{date.Day}";
                    Line3.Text = null;
                }
                week = $"{date:ddd}";
                // Only the upper-cased first letter of the abbreviated weekday is kept for the
                // narrow cell.
                week = char.ToUpper(week[0]).ToString();
                SetText(Col1, null);
                break;
            case ScreenFormat.M:
                SetFormatM();
                RightPanel.HorizontalOptions = LayoutOptions.Start;
                week = $"{date:ddd}";
                SetText(Col1, $"{date.Day}");
                SetText(Line2, date.ToString("MMM", CultureInfoExtension.DateTimeUpperCase));
                SetText(Line3, date.Year != DateTime.Now.Year ? date.Year.ToString() : null);
                break;
            default:
                SetFormatM();
                RightPanel.HorizontalOptions = LayoutOptions.Start;
                week = date.ToString("dddd", CultureInfoExtension.DateTimeUpperCase);
                SetText(Col1, $"{date.Day}");
                SetText(Line2, date.ToString("MMMM", CultureInfoExtension.DateTimeUpperCase));
                SetText(Line3, date.Year != DateTime.Now.Year ? date.Year.ToString() : null);
                break;
        }

        // Line1 gets the weekday in every format except for default dates.
        if (date.Year != 1)
            SetText(Line1, week);
    }

    private void SetFormatS()
    {
        Grid.SetColumnSpan(RightPanel, 2);
        Grid.SetColumn(RightPanel, 0);
        Grid.SetColumnSpan(Badge, 2);
        Grid.SetColumn(Badge, 0);
        Line1.HorizontalTextAlignment = TextAlignment.Center;
        Line2.HorizontalTextAlignment = TextAlignment.Center;
        Line3.HorizontalTextAlignment = TextAlignment.Center;
        Line1.HorizontalOptions = LayoutOptions.Center; // Théoriquement pas fonctionnel mais cela peut le devenir
        Line2.HorizontalOptions = LayoutOptions.Center;
        Line3.HorizontalOptions = LayoutOptions.Center;
    }

    private void SetFormatM()
    {
        Grid.SetColumnSpan(RightPanel, 1);
        Grid.SetColumn(RightPanel, 1);
        Grid.SetColumnSpan(Badge, 1);
        Grid.SetColumn(Badge, 1);
        Line1.HorizontalTextAlignment = TextAlignment.Start;
        Line2.HorizontalTextAlignment = TextAlignment.Start;
        Line3.HorizontalTextAlignment = TextAlignment.Start;
        Line1.HorizontalOptions = LayoutOptions.Start; // Théoriquement pas fonctionnel mais cela peut le devenir
        Line2.HorizontalOptions = LayoutOptions.Start;
        Line3.HorizontalOptions = LayoutOptions.Start;
    }

    private void SetText(Label label, string text)
    {
        label.Text = text;
    }

    private void SetBackgroundColor()
    {
        // Selection takes precedence over holiday, and holiday takes precedence over Saturday or
        // Sunday.
        if (_dateInfo.IsSelected)
            ContentGrid.BackgroundColor = Theme.Primary;
        else if (_dateInfo.IsHoliday)
            ContentGrid.BackgroundColor = Theme.HolidayColor;
        else if (_dateInfo.DateTime.DayOfWeek is DayOfWeek.Sunday or DayOfWeek.Saturday)
            ContentGrid.BackgroundColor = Theme.WeekendColor;
        else
            ContentGrid.BackgroundColor = Theme.BackgroundColor;
    }

    private void SetBadge(bool refreshColor = false)
    {
        // A count of zero or less hides the badge by making its shape transparent and clearing the
        // label.
        if (_dateInfo.Stats <= 0)
        {
            Shape.BackgroundColor = Colors.Transparent;
            StatLabel.Text = null;
            _isBadgeVisible = false;
            return;
        }
            
        // The colour is looked up by AppointmentStatus only when the badge first appears or when
        // AppointmentStatus itself changed. A change to Stats alone keeps the current colour.
        if (!_isBadgeVisible || refreshColor) // On actualise la couleur du badge seulement si n'était pas visible
        {
            Shape.BackgroundColor = Dictionaries.CalendarStatisticDictionary[_dateInfo.AppointmentStatus];
            _isBadgeVisible = true; // signifie que le badge est déjà visible sur l'item, qui a donc déjà sa couleur positionnée. Nécessaire quand on quitte puis revient en arrière sur une page. 
        }
        StatLabel.Text = _dateInfo.Stats.ToString();
        // On Android the count label is moved up by 2 units.
        if(DeviceInfo.Platform == DevicePlatform.Android)
            StatLabel.Margin = new Thickness(0, -2, 0, 0);
    }

    private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        // Subscribers receive the DateInfo currently shown, and nothing is raised when there are
        // none.
        Tapped?.Invoke(_dateInfo);
    }
}
