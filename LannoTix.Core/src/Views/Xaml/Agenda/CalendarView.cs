/*
 * Shows a month calendar built once as a fixed 6×7 grid of day buttons, split over three
 * containers: rows 0–3 go in DaysContainer, row 4 in DaysContainer1 and row 5 in DaysContainer2,
 * so the last two rows can be hidden for short months. Setting CurrentDate, the month arrows and
 * RefreshStatistics all lead into Refresh. Refresh runs one refresh at a time under a semaphore,
 * raises BeforeRefreshing on a worker thread, then redraws the grid for the requested month. Today
 * circles and statistic badges are created in a cell the first time they are needed and are only
 * shown or hidden on later refreshes. Clicking a cell sets CurrentDate and raises DateSelected.
 */
using System.Collections.Concurrent;
using CommunityToolkit.Mvvm.Messaging;
using LannoTix.Core.Converters;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using LannoTix.Core.Views.UserControls;
using Mobile.Core.Views;
using Mobile.Core.Views.AwesomeV6;
using Microsoft.Maui.Controls.Shapes;
using static Microsoft.Maui.Controls.Grid;
namespace LannoTix.Core.Views.Xaml.Agenda;
public partial class CalendarView : ContentView
{
    private static readonly Color OtherMonthColor = Theme.WeekendColor;
    private static readonly Color SundayTextColor = Color.FromArgb("#0b6a89");
    private static readonly Color TextColor = Color.FromArgb("#3c3c3c");
    private static readonly Color TodayStrokeColor = Color.FromArgb("#07465a");

    /// <summary>
    /// Has a count of one, so a refresh started while another is running waits instead of updating
    /// the same cells at the same time.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);

    /// <summary>
    /// Holds the month currently drawn. It is set by RefreshCalendarGrid and used by the arrow
    /// buttons and RefreshStatistics, so it can differ from CurrentDate after the user browses with
    /// the arrows.
    /// </summary>
    private DateTime _dateDisplayed;
    private CalendarStatisticType _selectedStatisticType;
    private IEnumerable<DayStatistic>? _statistics;
    private Color _badgeColor;
    /// <summary>
    /// Setting this only raises PropertyChanged and does not redraw anything. Badges read it during
    /// the next refresh and match entries by day number alone.
    /// </summary>
    public IEnumerable<DayStatistic>? Statistics
    {
        get => _statistics;
        set
        {
            if (Equals(_statistics, value))
            {
                return;
            }
            _statistics = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Cell index is row * 7 + col, counted from the top-left cell, which is a Monday.
    /// </summary>
    private readonly CalendarItem[] _calendarItems = new CalendarItem[42];
    /// <summary>
    /// Each holiday is stored as (month &lt;&lt; 5) + day. A day fits in five bits, so 14 July
    /// becomes 7 * 32 + 14 = 238 and no two dates in a year share a key. The year is not encoded.
    /// </summary>
    private IEnumerable<int> _holidays = Enumerable.Empty<int>();
    private readonly HolidayRegion _region;

    private List<View>? _daysContainer2Views;
    private List<View>? _daysContainer1Views;
    private List<View>? _daysContainerViews;
    /// <summary>
    /// The setter moves the IsSelected flag from the old type to the new one, copies its BadgeColor
    /// and saves its AppointmentStatus to user settings. Assigning null only clears the old flag.
    /// Changing the type does not redraw the grid; callers refresh afterwards.
    /// </summary>
    public CalendarStatisticType SelectedStatisticType
    {
        get => _selectedStatisticType;
        private set
        {
            if (Equals(_selectedStatisticType, value))
            {
                return;
            }

            if (_selectedStatisticType != null)
            {
                _selectedStatisticType.IsSelected = false;
            }

            if (value != null)
            {
                value.IsSelected = true;
                BadgeColor = value.BadgeColor;
                UserSettings.Current.AgendaNavigationBarStats = value.AppointmentStatus;
                UserSettings.Current.Save();
            }
            _selectedStatisticType = value;
            OnPropertyChanged();
        }
    }
    protected Color BadgeColor
    {
        get => _badgeColor;
        set
        {
            if (Equals(_badgeColor, value))
            {
                return;
            }
            _badgeColor = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The default value is DateTime.Now, read once when the static field is initialised. The
    /// change callback redraws the calendar for the new date.
    /// </summary>
    public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create(
        "CurrentDate",
        typeof(DateTime),
        typeof(CalendarView),
        DateTime.Now,
        BindingMode.Default,
        null,
        CurrentDatePropertyChanged
    );
    public event DateSelectedHandler? DateSelected;
    public delegate void DateSelectedHandler(CalendarView c, bool hasSelectedDate, DateTime date);
    public DateTime CurrentDate
    {
        get => (DateTime) GetValue(CurrentDateProperty);
        // Returns early when the date is unchanged. SetValue triggers CurrentDatePropertyChanged,
        // which starts a refresh.
        set
        {
            if (DateTime.Equals(CurrentDate, value))
            {
                return;
            }
            SetValue(CurrentDateProperty, value);
            OnPropertyChanged(nameof(CurrentDate));
        }
    }
    public event BeforeRefreshingHandler? BeforeRefreshing;
    public delegate void BeforeRefreshingHandler(CalendarView c, DateTime date);
    /// <summary>
    /// An async void callback, so any exception from Refresh is not returned to whoever set the
    /// property.
    /// </summary>
    private static async void CurrentDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        await ((CalendarView) bindable).Refresh((DateTime) newValue);
    }
    /// <summary>
    /// The order of steps matters. The activity indicator is shown first. BeforeRefreshing then
    /// runs on a thread-pool thread, where subscribers can load Statistics. Only after that is the
    /// grid redrawn, so the badges read the data just loaded.
    /// </summary>
    private async Task Refresh(DateTime date)
    {
        await _semaphore.WaitAsync();
        try
        {
            UpdateActivityStatus(true);
            await Task.Run(() =>
            {
                BeforeRefreshing?.Invoke(this, date);
            });
            RefreshCalendarGrid(date);
            UpdateActivityStatus(false);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <summary>
    /// Sends the change to the main thread, so this method can be called from any thread.
    /// </summary>
    public void UpdateActivityStatus(bool isRunning)
    {
        App.InvokeOnMainThread(() =>
        {
            ActivityIndicator.IsRunning = isRunning;
            ActivityIndicator.IsVisible = isRunning;
        });
    }
    /// <summary>
    /// BuildCalendar must run before anything that touches _calendarItems. First throws if no entry
    /// in CalendarStatisticLabels matches the saved AppointmentStatus. Assigning
    /// SelectedStatisticType here also saves that same status back to settings.
    /// </summary>
    public CalendarView()
    {
        InitializeComponent();
        BuildCalendar();
        var appointmentStatus = UserSettings.Current.AgendaNavigationBarStats;
        SelectedStatisticType = Dictionaries.CalendarStatisticLabels.First(x => x.AppointmentStatus == appointmentStatus);
        var office = UserSettings.Current.OfficePhysicians?.GetCurrent();
        // When no current office is known, the region falls back to France.
        _region = (HolidayRegion)(office != null ? (int)HolidaysHelper.GetRegions(office.CountryEnum, office.Zipcode) : (int)HolidayRegion.France);
    }
    /// <summary>
    /// The three lists collect buttons for each container so each container receives them in a
    /// single AddRange. The button text is the cell index until the first refresh replaces it with
    /// a day number.
    /// </summary>
    private void BuildCalendar()
    {
        _daysContainer2Views = [];
        _daysContainer1Views = [];
        _daysContainerViews = [];

        for (var row = 0; row < 6; row++)
        {
            for (var col = 0; col < 7; col++)
            {
                var calendarItem = BuildAndAddCalendarItem(col, row);
                _calendarItems[row * 7 + col] = calendarItem;
            }
        }
        DaysContainer.AddRange(_daysContainerViews, true);
        DaysContainer1.AddRange(_daysContainer1Views, true);
        DaysContainer2.AddRange(_daysContainer2Views, true);
    }

    /// <summary>
    /// Buttons in rows 4 and 5 sit in row 0 of their own one-row grid. The click handler reads the
    /// cell's Year, Month and Day when it is clicked, so a leading or trailing cell selects a date
    /// in the next or previous month. If DateSelected has no subscribers, a click does nothing.
    /// </summary>
    private CalendarItem BuildAndAddCalendarItem(int col, int row)
    {
        var button = new Button
        {
            TextColor = col == 6 ? SundayTextColor : TextColor,
            BackgroundColor = Colors.White,
            BorderWidth = 0,
            CornerRadius = 0,
            Padding = new Thickness(0),
            Text = (row * 7 + col).ToString()
        };

        var calendarItem = new CalendarItem
        {
            Button = button,
            Row = row,
            Col = col
        };

        switch (row)
        {
            case 4:
                SetRow(button, 0);
                SetColumn(button, col);
                _daysContainer1Views!.Add(button);
                break;
            case 5:
                SetRow(button, 0);
                SetColumn(button, col);
                _daysContainer2Views!.Add(button);
                break;
            default:
                SetRow(button, row);
                SetColumn(button, col);
                _daysContainerViews!.Add(button);
                break;
        }

        button.Clicked += (sender, args) =>
        {
            if (DateSelected == null)
            {
                return;
            }
            var dt = new DateTime(calendarItem.Year, calendarItem.Month, calendarItem.Day);
            // This also redraws the calendar through the property callback before the event is
            // raised.
            CurrentDate = dt;
            DateSelected(this, true, dt);
        };
        return calendarItem;
    }

    /// <summary>
    /// Wraps the button in a Grid bound to the same CalendarStatisticType. Its IsSelected flag
    /// swaps background and text colours through the converters.
    /// </summary>
    private static View BuildStatisticTypeButton(CalendarStatisticType statisticType, EventHandler buttonAction)
    {
        var container = new Grid { BackgroundColor = Colors.White, BindingContext = statisticType, Margin = new Thickness(0), Padding = new Thickness(0) };
        var button = new Button
        {
            Text = statisticType.Label,
            TextColor = Theme.TitleColor,
            BindingContext = statisticType,
            BackgroundColor = Colors.White,
            Margin = DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(4, 0) : new Thickness(0)
        };
        container.SetBinding(BackgroundColorProperty, nameof(CalendarStatisticType.IsSelected), converter: new SelectedColorConverter(Theme.TitleColor, Colors.White));
        button.SetBinding(BackgroundColorProperty, nameof(CalendarStatisticType.IsSelected), converter: new SelectedColorConverter(Theme.TitleColor, Colors.White));
        button.SetBinding(Button.TextColorProperty, nameof(CalendarStatisticType.IsSelected), converter: new SelectedColorConverter(Colors.White, Theme.TitleColor));
        button.Clicked += buttonAction;
        container.Add(button);
        return container;
    }

    /// <summary>
    /// Places an overlay view, such as a badge or circle, in the same cell as the day button. Rows
    /// 4 and 5 only need a column because each is a one-row grid.
    /// </summary>
    private void AddViewInCalendar(View view, CalendarItem calendarItem)
    {
        switch (calendarItem.Row)
        {
            case 4:
                DaysContainer1.Add(view, calendarItem.Col);
                break;
            case 5:
                DaysContainer2.Add(view, calendarItem.Col);
                break;
            default:
                DaysContainer.Add(view, calendarItem.Col, calendarItem.Row);
                break;
        }
    }
    private void RemoveViewInCalendar(View view, CalendarItem calendarItem)
    {
        switch (calendarItem.Row)
        {
            case 4:
                DaysContainer1.Remove(view);
                break;
            case 5:
                DaysContainer2.Remove(view);
                break;
            default:
                DaysContainer.Remove(view);
                break;
        }
    }

    /// <summary>
    /// i is the zero-based day of the month, so its cell is i + offset. For example, if a month
    /// starts on a Wednesday, offset is 2 and day 1 goes in cell 2. The boolean passed to Update is
    /// true when the cell's date equals CurrentDate, not the real current date.
    /// </summary>
    private CalendarItem GetAndUpdateCalendarItem(DateTime selectedDate, int i, int offset)
    {
        var calendarItem = _calendarItems[i + offset];
        var day = i + 1;
        var dayM = (selectedDate.Month << 5) + day;
        var isHoliday = _holidays.Any(x => x == dayM);
        calendarItem.Update(day, selectedDate.Month, selectedDate.Year, day == CurrentDate.Day && selectedDate.Month == CurrentDate.Month && selectedDate.Year == CurrentDate.Year, isHoliday);
        return calendarItem;
    }

    private void RefreshCalendarGrid(DateTime date)
    {
        _dateDisplayed = date;
        var firstDay = new DateTime(date.Year, date.Month, 1);
        // Turns DayOfWeek, which starts at Sunday = 0, into Monday = 0 … Sunday = 6. A month
        // starting on a Sunday gets offset 6.
        var offset = ((int)firstDay.DayOfWeek + 6) % 7;
        var daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);
        MonthLabel.Text = date.ToString(date.Year == DateTime.Now.Year ? "MMMM" : "MMMM yyyy", CultureInfoExtension.DateTimeUpperCase);
        // The sixth row is needed only when offset plus days goes past 35 cells. For example,
        // offset 6 with 31 days gives 37, so both extra rows show. A 28-day February starting on a
        // Monday gives 28, so both are hidden.
        DaysContainer2.IsVisible = offset + daysInMonth > 35;
        DaysContainer1.IsVisible = offset + daysInMonth > 28;
        // The current month must be processed first, because it rebuilds _holidays, which the two
        // adjacent-month passes then read.
        RefreshCurrentMonthItems(date, offset, daysInMonth);
        RefreshPreviousMonthItems(date, offset);
        RefreshNextMonthItems(date, offset, daysInMonth);
    }

    /// <summary>
    /// The holiday window runs from the 22nd of the previous month to the 8th of the next month.
    /// That covers the at most six leading and six trailing cells.
    /// </summary>
    private void RefreshCurrentMonthItems(DateTime date, int offset, int daysInMonth)
    {
        var now = DateTime.Now.Date;
        var nowIsInCurrentMonth = now.Month == date.Month && now.Year == date.Year;
        var nowDay = now.Day;

        var firstDay = new DateTime(date.Year, date.Month, 1);
        var lastDay = firstDay.AddMonths(1).AddDays(7);
        firstDay = firstDay.AddMonths(-1).AddDays(21);
        var holidaysFound = HolidaysHelper.NextHolidays(_region, firstDay, lastDay).ToList();
        // Rebuilt before RefreshPreviousMonthItems and RefreshNextMonthItems run, so the leading and
        // trailing cells see this window's holidays.
        _holidays = holidaysFound.Select(x => (x.Date.Month << 5) + x.Date.Day).ToArray();

        for (var i = 0; i < daysInMonth; i++)
        {
            var calendarItem = GetAndUpdateCalendarItem(date, i, offset);
           // The today circle uses DateTime.Now, while the highlight passed to Update uses
           // CurrentDate, so the two can mark different cells.
           RefreshTodayCircle(nowIsInCurrentMonth, nowDay, calendarItem);
           RefreshStatisticBadge(calendarItem);
        }
    }

    /// <summary>
    /// Fills only the rest of the last used row. For example, 33 used cells gives rest 2, so cells
    /// 33 and 34 show days 1 and 2 of the next month. A full last row gives rest 7, and the method
    /// returns.
    /// </summary>
    private void RefreshNextMonthItems(DateTime date, int offset, int daysInMonth)
    {
        var usedDays = offset + daysInMonth;
        var rest = 7 - usedDays % 7;

        if (rest == 7)
        {
            return;
        }

        var start = usedDays;
        var end = start + rest;
        var day = 1;
        int month, year;
        if (date.Month == 12)
        {
            month = 1;
            year = date.Year + 1;
        }
        else
        {
            month = date.Month + 1;
            year = date.Year;
        }
        
        for (var i = start; i < end; i++)
        {
            UpdateOtherMonthCalendarItem(i, day, month, year);
            day++;
        }
    }

    /// <summary>
    /// Counts back from the last day of the previous month. With offset 3 and a 30-day previous
    /// month, cells 0, 1 and 2 show days 28, 29 and 30.
    /// </summary>
    private void RefreshPreviousMonthItems(DateTime date, int offset)
    {
        if (offset == 0)
        {
            return;
        }
        int previousMonth, previousYear;
        if (date.Month == 1)
        {
            previousMonth = 12;
            previousYear = date.Year - 1;
        }
        else
        {
            previousMonth = date.Month - 1;
            previousYear = date.Year;
        }
        var firstDay = new DateTime(previousYear, previousMonth, 1);
        var days = DateTime.DaysInMonth(firstDay.Year, firstDay.Month);
        for (var i = 0; i < offset; i++)
        {
            var day = days - (offset - i - 1);
            UpdateOtherMonthCalendarItem(i, day, previousMonth, previousYear);
        }
        }

    /// <summary>
    /// Called only for current-month cells. A cell with no matching statistic hides any badge it
    /// has. The first match creates the badge. Later matches reuse it with the current BadgeColor.
    /// </summary>
    private void RefreshStatisticBadge(CalendarItem calendarItem)
    {
        var dayStast = Statistics?.FirstOrDefault(x => x.Day == calendarItem.Day);
        if (dayStast == null)
        {
            if (calendarItem.StatBadge != null)
            {
                calendarItem.StatBadge.IsVisible = false;
            }
            return;
        }
        var val = dayStast.Stat;
        if (calendarItem.StatBadge == null)
        {
            var view = BuildBadge(calendarItem, val);
            AddViewInCalendar(view, calendarItem);
            return;
        }
        calendarItem.SetStatisitic(val, BadgeColor);
        calendarItem.StatBadge.IsVisible = true;
    }

    /// <summary>
    /// An existing circle is only shown or hidden. A new circle is created only on the first
    /// refresh where the cell is today.
    /// </summary>
    private void RefreshTodayCircle(bool nowIsInCurrentMonth, int nowDay, CalendarItem calendarItem)
    {
        var isToday = nowIsInCurrentMonth && nowDay == calendarItem.Day;
        if (calendarItem.TodayCircle != null)
        {
            calendarItem.TodayCircle.IsVisible = isToday;
            return;
        }
        if (isToday)
        {
            var circle = BuildCircle(TodayStrokeColor);
            calendarItem.TodayCircle = circle;
            AddViewInCalendar(circle, calendarItem);
        }
    }

    /// <summary>
    /// Passes OtherMonthColor where current-month cells pass their selected flag, so adjacent-month
    /// days are drawn differently.
    /// </summary>
    private void UpdateOtherMonthCalendarItem(int i, int day, int month, int year)
    {
        var calendarItem = _calendarItems[i];
        var dayM = (month << 5) + day;
        var isHoliday = _holidays.Any(x => x == dayM);
        calendarItem.Update(day, month, year, OtherMonthColor, isHoliday);
    }

    /// <summary>
    /// SetBadge stores the label and border on the cell, so later refreshes update them through
    /// SetStatisitic instead of building new views.
    /// </summary>
    private View BuildBadge(CalendarItem calendarItem, int val)
    {
        var view = new Border
        {
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5), StrokeThickness = 0},
            BackgroundColor = BadgeColor,
            HeightRequest = 16,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(0,1,0,1),
            Padding = new Thickness(4, 0),
            Content = new Label
            {
                Text = val.ToString(),
                TextColor = Colors.White,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            }
        };
        
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            var containerLabel = (Label)view.Content;
            // On Android the label is moved up 2 units inside the 16-unit badge.
            containerLabel.Margin = new Thickness(0,-2,0,0);
        }
        
        calendarItem.SetBadge((Label) view.Content, view);
        calendarItem.SetStatisitic(val, BadgeColor);
        return view;
    }

    private static View BuildCircle(Color strokeColor)
    {
        // The circle is 35 units on iOS and 40 elsewhere.
        var size = DeviceInfo.Platform == DevicePlatform.iOS ? 35 : 40;
        return new Ellipse
        {
            Stroke = strokeColor,
            WidthRequest = size,
            HeightRequest = size,
            Margin = new Thickness(2),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
    }

    /// <summary>
    /// Browses relative to the month drawn, not CurrentDate, and leaves CurrentDate unchanged.
    /// </summary>
    private async void PreviousMonthButton_OnClicked(object sender, EventArgs e)
    {
        await Refresh(_dateDisplayed.AddMonths(-1));
    }

    private async void NextMonthButton_OnClicked(object sender, EventArgs e)
    {
        await Refresh(_dateDisplayed.AddMonths(1));
    }

    /// <summary>
    /// Does nothing unless a label exists for the status and it differs from the one selected. When
    /// it changes, the displayed month is redrawn so BeforeRefreshing can load matching statistics.
    /// </summary>
    public async Task RefreshStatistics(AppointmentStatus appointmentStatus)
    {
        var stat = Dictionaries.CalendarStatisticLabels.FirstOrDefault(x => x.AppointmentStatus == appointmentStatus);
        if (stat != null && (SelectedStatisticType == null || SelectedStatisticType.AppointmentStatus != appointmentStatus))
        {
            SelectedStatisticType = stat;
            await Refresh(_dateDisplayed);
        }
    }
}
