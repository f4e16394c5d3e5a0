/*
 * A day-by-day calendar grid: a fixed hour column on the left, one star-sized column per day with
 * tappable time cells, and appointment slot views placed over those cells. Setting
 * AppointmentsInfo goes through OnPropertyChanged to Refresh, which rebuilds under a semaphore:
 * BuildGrid adjusts the columns and background cells, then BuildAgenda recycles the old slot views
 * and positions new ones. Background cells are cached per column index and re-added when a column
 * returns. Slot views are pushed onto a stack on each rebuild and popped for reuse. Taps on cells
 * and slots are turned into RowClicked and AppointmentClicked events.
 */
using System.Runtime.CompilerServices;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Agenda;

namespace LannoTix.Core.Views.Xaml.Agenda;


public partial class AgendaCalendar : RefreshView
{

    /// <summary>
    /// Layout values taken from user settings (hours, step, row height), later also given
    /// ColumnWidth and AgendaColor before being handed to AgendaSlotHelper and each slot's Position
    /// call.
    /// </summary>
    private readonly AgendaInfoModel _agendaInfo;
    private AgendaViewModel _agendaViewModel;
    /// <summary>
    /// Every slot view currently placed in the grid, across all columns; null until the first
    /// BuildAgenda.
    /// </summary>
    private List<AgendaSlot> _agendaSlots;
    private bool _isInitialized = false;
    /// <summary>
    /// Number of day columns built so far; BuildGrid compares the new count against it to decide
    /// which column cells to add or remove.
    /// </summary>
    private int _currentColCount = 0;
    /// <summary>
    /// Row definitions and hour labels are created only on the first BuildGrid; later calls change
    /// columns only.
    /// </summary>
    private bool _isCalendarGridInitialized = false;

    public AgendaCalendar()
    {
        InitializeComponent();
        var userSettings = UserSettings.Current;
        _agendaInfo = new AgendaInfoModel(userSettings);
        // Height covers every sub-hour row plus a fixed 140 extra, e.g. RowHeight 20, Step 4,
        // hours 8 to 20 gives 20*4*12+140 = 1100.
        CalendarGrid.HeightRequest = _agendaInfo.RowHeight * _agendaInfo.Step * (_agendaInfo.EndHour - _agendaInfo.StartHour) + 140;
    }
    
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Unsubscribe from the previous view model so it no longer recolors this view; if the new
        // context is not an AgendaViewModel, _agendaViewModel keeps the old reference but stays
        // unsubscribed.
        if (_agendaViewModel != null)
            _agendaViewModel.PropertyChanged -= AgendaViewModelOnPropertyChanged;

        if (BindingContext is AgendaViewModel vm)
        {
            _agendaViewModel = vm;
            vm.PropertyChanged += AgendaViewModelOnPropertyChanged;
        }
    }

    private async void AgendaViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only AgendaColor changes matter here; slots already on screen are recolored in place,
        // while slots built later get the color through _agendaInfo in BuildAgenda.
        if (e.PropertyName == nameof(AgendaViewModel.AgendaColor) && _agendaSlots?.Any() == true)
        {
            foreach (var slot in _agendaSlots)
            {
                slot.SetColors(_agendaViewModel.AgendaColor);
            }
        }
    }

    #region Bindable properties

    /// <summary>
    /// Appointments information for a specified amount of days.
    /// </summary>
    public static readonly BindableProperty AppointmentsInfoProperty = BindableProperty.Create(
        nameof(AppointmentsInfo),
        typeof(IList<AgendaDayModel>),
        typeof(AgendaCalendar),
        defaultBindingMode: BindingMode.OneWay);

    public IList<AgendaDayModel> AppointmentsInfo
    {
        get => (IList<AgendaDayModel>)GetValue(AppointmentsInfoProperty);
        set
        {
            // Assigning the same list reference is ignored, so it does not start another rebuild.
            if (Equals(AppointmentsInfo, value))
                return;
            SetValue(AppointmentsInfoProperty, value);
            // Raises OnPropertyChanged with the caller name "AppointmentsInfo", which is the case
            // that runs Refresh.
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Current centered date
    /// </summary>
    public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date),
        typeof(DateTime), typeof(AgendaCalendar), defaultBindingMode: BindingMode.OneWay);

    public DateTime Date
    {
        get => (DateTime)GetValue(DateProperty);
        set
        {
            if (Date.Equals(value))
                return;

            SetValue(DateProperty, value);
            OnPropertyChanged();
        }
    }

    #endregion

    /// <summary>
    /// Fired when user tap on appointment
    /// </summary>
    public event EventHandler<TimeAppointment> AppointmentClicked;

    /// <summary>
    /// Fired when user tap on row
    /// </summary>
    public event EventHandler<DateTime> RowClicked;

    #region Protected methods

    /// <summary>
    /// For AppointmentsInfo the rebuild is awaited before base.OnPropertyChanged, so outside
    /// listeners are notified only after the grid is rebuilt.
    /// </summary>
    protected override async void OnPropertyChanged(string propertyName = null)
    {
        switch (propertyName)
        {
            case nameof(AppointmentsInfo):
                await Refresh();
                break;
            case nameof(Width):
                break;
        }

        base.OnPropertyChanged(propertyName);
    }

    #endregion

    #region Private methods
    
    /// <summary>
    /// Count of one: overlapping Refresh calls wait for the running rebuild instead of editing the
    /// grid at the same time.
    /// </summary>
    private readonly SemaphoreSlim _calendarUpdateSemaphore = new SemaphoreSlim(1);
    /// <summary>
    /// Background cells per day index; entries are kept when a column is removed so the same views
    /// can be added back.
    /// </summary>
    private readonly Dictionary<int, IEnumerable<View>> _calendarCells = new();
    /// <summary>
    /// Slot views from the previous build, waiting to be reused by BuildAgendaSlots.
    /// </summary>
    private readonly Stack<AgendaSlot> _agendaSlotStack = new();
    /// <summary>
    /// Slot views per day index for the current build; replaced with a new dictionary at the start
    /// of each BuildAgenda.
    /// </summary>
    private Dictionary<int, IList<AgendaSlot>> _agendaSlotCells = new();

    /// <summary>
    /// Refresh appointments
    /// </summary>
    private async Task Refresh()
    {
        try
        {
            await _calendarUpdateSemaphore.WaitAsync();
            ActivityIndicator.IsVisible = true;

            // Grid first, so the day columns exist before slots are placed into them.
            await BuildGrid(_agendaInfo.StartHour, _agendaInfo.EndHour);
            await BuildAgenda();
        }
        finally
        {
            _calendarUpdateSemaphore.Release();
            // Runs even if a build step throws, so the lock is released and the indicator hidden.
            ActivityIndicator.IsVisible = false;
        }
    }

    /// <summary>
    /// Update grid construction
    /// </summary>
    private async Task BuildGrid(int startHour, int endHour)
    {
        _agendaInfo.StartHour = startHour;
        _agendaInfo.EndHour = endHour;
        var hourCount = endHour - startHour;
        var colCount = AppointmentsInfo.Count;

        DefineRowsAndColumns(hourCount, colCount);
        var viewsToAdd = new List<View>();
        var viewsToRemove = new List<View>();

        // Views are only created inside Task.Run; the grid itself is changed after the await in
        // one RemoveAndAddRange call.
        await Task.Run(() =>
        {
            if (!_isCalendarGridInitialized)
            {
                var firstColView = BuildFirstColumnCells(hourCount);
                viewsToAdd.AddRange(firstColView);
                _isCalendarGridInitialized = true;
            }

            if (colCount > _currentColCount)
            {
                var views = BuildColumnsCells(hourCount);
                viewsToAdd.AddRange(views);
            }
            else if (colCount < _currentColCount)
            {
                // Shrinking, e.g. from 7 to 3 days, takes the cached cells of columns 3 to 6 out
                // of the grid but leaves them in _calendarCells.
                for (var i = colCount; i < _currentColCount; i++)
                {
                    if (_calendarCells.TryGetValue(i, out var views))
                        viewsToRemove.AddRange(views);
                }
            }
        });
        
        CalendarGrid.RemoveAndAddRange(viewsToRemove, viewsToAdd, true);
        _currentColCount = colCount;
    }

    private void DefineRowsAndColumns(int hourCount, int colCount)
    {
        if (!_isCalendarGridInitialized)
        {
            for (var i = 0; i < hourCount; i++)
            {
                for (var j = 0; j < _agendaInfo.Step; j++)
                {
                    // One row per step of each hour, e.g. 12 hours with Step 4 gives 48 rows.
                    CalendarGrid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(_agendaInfo.RowHeight)
                    });
                }
            }
        }

        // Columns are rebuilt every call: a 55-wide hour column at index 0, then one star column
        // per day, so day i sits in grid column i+1.
        CalendarGrid.ColumnDefinitions.Clear();
        
        // first column
        CalendarGrid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = new GridLength(55)
        });

        for (var i = 0; i < colCount; i++)
        {
            CalendarGrid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
        }
    }

    private List<View> BuildFirstColumnCells(int hourCount)
    {
        var views = new List<View>();
        for (var i = 0; i < hourCount; i++)
        {
            var hourLb = new Label
            {
                Text = (i + _agendaInfo.StartHour).ToString("0") + ":00",
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(5, 0),
                TextColor = MaterialHelper.EnumToColor(MaterialColorEnum.GrayDarken30Color)
            };
            
            var boxView = new BoxView
            {
                BackgroundColor = Colors.White
            };
            
            // Each hour's white background and label start at row i*Step and the background spans
            // Step rows, e.g. Step 4, i 2 starts at row 8.
            Grid.SetRow(boxView, i * _agendaInfo.Step);
            Grid.SetColumn(boxView, 0);
            Grid.SetRowSpan(boxView, _agendaInfo.Step);
            views.Add(boxView);
            
            Grid.SetRow(hourLb, i * _agendaInfo.Step);
            Grid.SetColumn(hourLb, 0);
            views.Add(hourLb);
        }

        return views;
    }
    
    private List<View> BuildColumnsCells(int hourCount)
    {
        var colCount = AppointmentsInfo.Count;
        var views = new List<View>();
        // Only columns past the current count are needed; a cached column is returned as is,
        // otherwise its cells are created and cached.
        for (var i = _currentColCount; i < colCount; i++)
        {
            if (_calendarCells.TryGetValue(i, out var cells))
            {
                views.AddRange(cells);
                continue;
            }

            var cellList = new List<View>();
            
            for (var j = 0; j < hourCount; j++)
            {
                for (var k = 0; k < _agendaInfo.Step; k++)
                {
                    // Row is j*Step+k and column i+1 because of the hour column; minute is
                    // k*60/Step in integer math, e.g. Step 4, j 2, k 3 gives row 11, minute 45.
                    var calendarRow = new CalendarRow(new AgendaSlotInfo(j * _agendaInfo.Step + k, i + 1)
                    {
                        Hour = _agendaInfo.StartHour + j,
                        Minute = k * 60 / _agendaInfo.Step
                    });
                    // Subscribed once at creation; cached cells keep the handler when re-added.
                    calendarRow.Tapped += CalendarRowOnTapped;
                    views.Add(calendarRow);
                    cellList.Add(calendarRow);
                }
            }
            _calendarCells.Add(i, cellList);
        }

        return views;
    }
    

    private void CalendarRowOnTapped(object sender, AgendaSlotInfo e)
    {
        // Column maps back to day index Column-1; a tap is ignored when no day exists at that
        // index.
        if (AppointmentsInfo == null || AppointmentsInfo.Count <= e.Column - 1)
            return;

        // Date part of that day plus the cell's hour and minute, e.g. Hour 9, Minute 45 gives
        // 09:45 on that day.
        var dt = AppointmentsInfo[e.Column - 1].Date.Date;
        dt = dt.AddHours(e.Hour).AddMinutes(e.Minute);
        RowClicked?.Invoke(sender, dt);
    }

    /// <summary>
    /// Update agenda views
    /// </summary>
    private async Task UpdatedAgenda()
    {
        var colCount = AppointmentsInfo.Count;
        if (colCount == _currentColCount || AppointmentsInfo?.Any() != true)
            return;

        var columnWidth = GetColumnWidth(colCount);
        _agendaInfo.ColumnWidth = columnWidth;

        var views = new List<AgendaSlot>();
        var viewsToUpdate = new List<AgendaSlot>();
        await Task.Run(() =>
        {
            if (colCount > _currentColCount)
            {
                for (var i = 0; i < _currentColCount; i++)
                {
                    if (_agendaSlotCells.TryGetValue(i, out var cells))
                    {
                        viewsToUpdate.AddRange(cells);
                    }
                }
                
                for (var i = _currentColCount; i < colCount; i++)
                {
                    var cells = _agendaSlotCells.TryGetValue(i, out var agendaSlots)
                        ? agendaSlots
                        : BuildAgendaSlots(i);
                    
                    views.AddRange(cells);
                }

                return;
            }

            if (colCount < _currentColCount)
            {
                for (var i = 0; i < colCount; i++)
                {
                    if (_agendaSlotCells.TryGetValue(i, out var cells))
                    {
                        viewsToUpdate.AddRange(cells);
                    }
                }
                
                for (var i = colCount; i < _currentColCount; i++)
                {
                    if (_agendaSlotCells.TryGetValue(i, out var agendaSlots))
                    {
                        views.AddRange(agendaSlots);
                    }
                }
            }
        });

        if (viewsToUpdate.Any())
            viewsToUpdate.ForEach(x => x.UpdateWidth(columnWidth));

        if (colCount > _currentColCount)
            CalendarGrid.AddRange(views.Cast<View>().ToList(), false);
        else if (colCount < _currentColCount)
            CalendarGrid.RemoveRange(views.Cast<View>().ToList());

        _currentColCount = colCount;
    }

    /// <summary>
    /// Build current agenda
    /// </summary>
    private async Task BuildAgenda()
    {
        // Old slots are removed from the grid and pushed onto the stack so BuildAgendaSlots can
        // reuse them instead of creating new views.
        var oldViews = _agendaSlots?.Cast<View>().ToList();
        _agendaSlots?.ForEach(x => _agendaSlotStack.Push(x));
        // Must be fresh because BuildAgendaSlots calls Add per day index, which throws on a
        // repeated key.
        _agendaSlotCells = new Dictionary<int, IList<AgendaSlot>>();
        CalendarGrid.RemoveRange(oldViews);

        // With no days, the grid is left without slot views.
        if (AppointmentsInfo?.Any() != true)
            return;

        _agendaSlots = new List<AgendaSlot>();
        await Task.Run(() =>
        {
            var colCount = AppointmentsInfo.Count;
            var columnWidth = GetColumnWidth(colCount);
            _agendaInfo.ColumnWidth = columnWidth;
            // Taking the view model's color here gives newly positioned slots the current agenda
            // color.
            _agendaInfo.AgendaColor = _agendaViewModel.AgendaColor;
            for (var i = 0; i < colCount; i++)
            {
                BuildAgendaSlots(i);
            }

            _currentColCount = colCount;
        });

        // All slots are added to the grid in one batch after the background work.
        CalendarGrid.AddRange(_agendaSlots.Cast<View>().ToList(), false);
        // Keeps Refresh, and so the activity indicator and the semaphore, held for one more
        // second.
        await Task.Delay(1000);
    }

    private IEnumerable<AgendaSlot> BuildAgendaSlots(int i)
    {
        var views = new List<AgendaSlot>();

        var dayAppointments = AppointmentsInfo[i];
        if (dayAppointments.Appointments?.Any() != true)
            return views;

        // The helper computes the day's time slots and their positions; each one is then bound to
        // a slot view.
        var agendaSlotHelper = new AgendaSlotHelper(_agendaInfo);
        var timeSlotWrapperModel = agendaSlotHelper.ComputeTimeSlotsForDay(dayAppointments.Appointments);
        agendaSlotHelper.ComputeSlotPosition(timeSlotWrapperModel);
        foreach (var timeSlot in timeSlotWrapperModel.TimeSlotModels)
        {
            // Only the start hour is checked: with StartHour 8, an appointment at 7:59 is dropped
            // and one at 8:30 is kept.
            if (timeSlot.Appointment.StartDateTime.Hour >= _agendaInfo.StartHour)
            {
                var slot = _agendaSlotStack.Count > 0 
                    ? _agendaSlotStack.Pop() 
                    : new AgendaSlot();

                slot.Position(timeSlot, _agendaInfo, i);
                // Remove before add so a recycled slot does not end up with the handler attached
                // twice.
                slot.Clicked -= AgendaSlotOnClicked;
                slot.Clicked += AgendaSlotOnClicked;
                views.Add(slot);
            }
        }
        // A day with no appointments returns early and is never recorded in _agendaSlotCells.
        _agendaSlots.AddRange(views);
        _agendaSlotCells.Add(i, views);

        return views;
    }

    /// <summary>
    /// Compute column width relative to total width and column count.
    /// </summary>
    /// <param name="colCount">Column count</param>
    private double GetColumnWidth(int colCount)
    {
        // Width minus the 55 hour column and 2 more, shared by the days, e.g. Width 400 with 7
        // days gives (400-57)/7 = 49.
        return colCount > 0 ? (Width - 55 - 2) / colCount : Width - 55 - 2;
    }

    /// <summary>
    /// Event raised when user clicked on a slot
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Arguments</param>
    private void AgendaSlotOnClicked(object sender, TimeAppointment e)
    {
        AppointmentClicked?.Invoke(sender, e);
    }

    #endregion

    public async Task ScrollToFirst()
    {
        if (AppointmentsInfo?.Any() != true || AppointmentsInfo.SelectMany(x => x.Appointments).Any() != true)
            return;

        var visibleAppointments = AppointmentsInfo
            .SelectMany(x => x.Appointments)
            .Where(x => x.StartDateTime.Hour >= _agendaInfo.StartHour)
            .ToList();
        if (!visibleAppointments.Any())
            return;

        // Earliest start among appointments at or after StartHour, across all days.
        var firstValue = visibleAppointments.Min(x => x.StartDateTime);

        // Minutes are ignored: StartHour 8 and a first appointment at 10:30 scroll two hours; an
        // earliest appointment in the first hour does not scroll.
        var hours = firstValue.Hour - _agendaInfo.StartHour;
        if (hours <= 0)
            return;

        // Offset is hours*(RowHeight+1)*Step, e.g. 2 hours, RowHeight 20, Step 4 gives 2*21*4 =
        // 168.
        await ScrollView.ScrollToAsync(0, hours * (_agendaInfo.RowHeight + 1) * _agendaInfo.Step, false);
    }
}
