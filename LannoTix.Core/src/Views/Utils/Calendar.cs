/*
 * Renders a month calendar as a three-row Grid: a title bar with previous, next and today buttons
 * beside the month label and an activity indicator, a fixed Monday-first row of weekday labels,
 * and a panel whose content is replaced by a newly built day grid on each refresh. Chevron clicks,
 * horizontal pans, Refresh and changes to CurrentDate all go through RefreshForMonth, which runs
 * one rebuild at a time and swaps the result in on the main thread. Tapping a day sets CurrentDate
 * and raises DateSelected. Statistics supplies badge counts that are read while the grid is being
 * built.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Ui;
using Microsoft.Maui.Controls.Shapes;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.Utils;

public class Calendar : Grid
{
	/// <summary>
	/// A pan must move more than this many units left or right before it changes month; a shorter
	/// pan snaps back.
	/// </summary>
	private const int SwipeDmz = 50;
	/// <summary>
	/// _x and _lastX hold the latest and the previous TotalX of the current pan; _swap records that
	/// this gesture has already run SwipeCalendar.
	/// </summary>
	private double _x;
	private double _lastX;
	private bool _swap;
	private const int RowHeight = 44;
	/// <summary>
	/// Its Content is replaced by a new grid on each refresh, and it is slid and faded during
	/// swipes.
	/// </summary>
	private readonly ContentView _daysPanel;
	private Label _calendarHeaderLabel;

	#region Properties
	public DateTime CurrentDate
	{
		get => (DateTime)GetValue(CurrentDateProperty);
		set
		{
			if(DateTime.Equals(CurrentDate, value))
				return;
			SetValue(CurrentDateProperty, value);
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// The callback has a fixed void signature, so the setter returns before the rebuild for the
	/// new date's month has finished.
	/// </summary>
	private static async void CurrentDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		await ((Calendar)bindable).RefreshForMonth((DateTime)newValue);
	}

	/// <summary>
	/// This is a plain property, so setting it does not rebuild the grid. Entries are matched by
	/// day number only, so they apply to whichever month is built next.
	/// </summary>
	public IEnumerable<DayStatistic> Statistics
	{
		get => _statistics;
		set
		{
			if (Equals(_statistics, value))
				return;
			_statistics = value;
			OnPropertyChanged();
		}
	}
	#endregion

	#region Events
	public event DateSelectedHandler DateSelected;
	/// <summary>
	/// This is raised inside the semaphore just before the grid is built, on a thread-pool thread
	/// except on WinUI. Statistics set by a handler here are used for that build.
	/// </summary>
	public event BeforeRefreshingHandler BeforeRefreshing;
	#endregion

	#region Delegates
	public delegate void BeforeRefreshingHandler(Calendar c, DateTime date);
	/// <summary>
	/// hasSelectedDate is true when a day button is tapped and false when the today button supplies
	/// the current time.
	/// </summary>
	public delegate void DateSelectedHandler(Calendar c, bool hasSelectedDate, DateTime date);
	#endregion

	#region Fields
	/// <summary>
	/// Previous, next and swipe navigation compute the neighbouring month from this value. It
	/// starts as DateTime.Now, not as CurrentDate.
	/// </summary>
	private DateTime _dateDisplayed = DateTime.Now;
	private Grid _daylabelsGrid;
	private ActivityIndicator _activityIndicator;
	private IEnumerable<DayStatistic> _statistics;
	/// <summary>
	/// Badges read this only when they are built, so a new colour shows after the next refresh.
	/// </summary>
	private Color _badgeColor;

	private static readonly Color CalendarBackgroundColor = Theme.BackgroundColor;
	protected static readonly Color BorderColor = Color.FromArgb("#cccccc");
	private static readonly Color OtherMonthColor = Color.FromArgb("#ebf9fd");
	private static readonly Color SundayTextColor = Color.FromArgb("#0b6a89");
	private static readonly Color TextColor = Color.FromArgb("#3c3c3c");
	private static readonly Color TodayStrokeColor = Color.FromArgb("#07465a");
	private static readonly Color CurrentDayCircleColor = Color.FromArgb("#cbeffb");
	/// <summary>
	/// The default is taken once, and propertyChanged does not run for it, so no days are built
	/// until CurrentDate changes or Refresh is called.
	/// </summary>
	public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create(nameof(CurrentDate), typeof(DateTime), typeof(Calendar), DateTime.Now, propertyChanged: CurrentDatePropertyChanged);
	/// <summary>
	/// With a count of 1, overlapping month changes wait for each other. The build that runs last
	/// decides the month that is shown.
	/// </summary>
	private readonly SemaphoreSlim _semaphore = new (1);
	#endregion

	protected Color BadgeColor
	{
		get => _badgeColor;
		set
		{
			if (Equals(_badgeColor, value))
				return;
			_badgeColor = value;
			OnPropertyChanged();
		}
	}

	#region Constructeur / Events
	public Calendar()
	{
		BackgroundColor = CalendarBackgroundColor;
		_daysPanel = new ContentView();

		this.AddRow(40);               // Title
		this.AddRow(24);               // Day labels
		this.AddRow(1, GridUnitType.Star);

		Add(BuildCalendarTitleBar()); // Row 0
		this.Add(BuildCalendarHeader(), 0, 1);             // Row 1
		this.Add(_daysPanel, 0, 2);                       // Row 2 (animated calendar)

		// This recognizer, and the ones on header items and day cells, all feed
		// DayPanelSwipeRecognizer, so they share _x and _swap.
		var swipe = new PanGestureRecognizer();
		swipe.PanUpdated += DayPanelSwipeRecognizer;
		GestureRecognizers.Add(swipe);
		_daysPanel.GestureRecognizers.Add(swipe);
	}

	/// <summary>
	/// While the pan runs, the panel and the labels follow the finger. If TotalX moves by less than
	/// 2 units between samples, the pan counts as paused and the month switch is decided at once.
	/// For example, the samples -30, -70 and -71 end with a step of 1, so SwipeCalendar sees -71
	/// and shows the next month. Otherwise the decision waits for Completed or Canceled.
	/// </summary>
	private async void DayPanelSwipeRecognizer(object o, PanUpdatedEventArgs p)
	{
		switch (p.StatusType)
		{
			case GestureStatus.Started:
				_x = 0;
				_swap = false;
				break;
			case GestureStatus.Running:
				if (_swap)
					return;
				_lastX = _x;
				_x = p.TotalX;
				if (Math.Abs(_lastX - _x) < 2 && !_swap)
				{
					_swap = true;
					await SwipeCalendar();
				}
				else
				{
					_daysPanel.TranslationX = p.TotalX;
					_daylabelsGrid.TranslationX = p.TotalX;
				}

				break;
			case GestureStatus.Completed:
			case GestureStatus.Canceled:
				if(_swap)
					return;
				await SwipeCalendar();
				break;
		}
	}

	private async Task SwipeCalendar()
	{
		// The panel moves one full width plus 20 units so that it leaves the view completely. A
		// leftward pan shows the next month and a rightward pan the previous one. The label
		// animation is not awaited, so it runs alongside the panel's.
		var width = _daysPanel.Width + 20;
		if (_x < -SwipeDmz)
		{
			_daylabelsGrid.TranslateTo(-width, 0, 150, Easing.SinOut);
			await _daysPanel.TranslateTo(-width, 0, 150,
				Easing.SinOut);
			await RefreshForMonth(_dateDisplayed.AddMonths(1));
			await ResetGridPosition();
		}
		else if (_x > SwipeDmz)
		{
			_daylabelsGrid.TranslateTo(width, 0, 150, Easing.SinOut);
			await _daysPanel.TranslateTo(width, 0, 150,
				Easing.SinOut);
			await RefreshForMonth(_dateDisplayed.AddMonths(-1));
			await ResetGridPosition();
		}
		else
		{
			// Inside the dead zone, both views slide back to 0 over 300 ms.
			_daysPanel.TranslateTo(0, 0, 300, Easing.SinIn);
			await _daylabelsGrid.TranslateTo(0, 0, 300, Easing.SinIn);
		}
	}

	private async Task ResetGridPosition()
	{
		// Opacity drops to 0 before the views jump back to 0, so the jump is hidden while the new
		// month fades in.
		_daysPanel.Opacity = 0;
		_daylabelsGrid.Opacity = 0;
		_daysPanel.TranslationX = 0;
		_daylabelsGrid.TranslationX = 0;
		_daysPanel.FadeTo(1, 250, Easing.SinIn);
		await _daylabelsGrid.FadeTo(1, 250, Easing.SinIn);
	}

	#endregion

	#region Methods / Builder
	public async Task Refresh()
	{
		await RefreshForMonth(_dateDisplayed);
	}

	/// <summary>
	/// On platforms other than WinUI, the grid is built on the thread pool. The indicator and the
	/// panel content are then changed through App.InvokeOnMainThread.
	/// </summary>
	private async Task RefreshForMonth(DateTime date)
	{
		await _semaphore.WaitAsync();
		try
		{
			_dateDisplayed = date;
			UpdateActivityStatus(true);

			if (DeviceInfo.Platform != DevicePlatform.WinUI)
			{
				await Task.Run(() =>
				{
					BeforeRefreshing?.Invoke(this, date);
					RefreshCalendarItems(date);
				});
			}
			else
			{
				// Mais les appels aux APIs graphiques seront marshallés plus tard vers le main thread
				BeforeRefreshing?.Invoke(this, date);
				RefreshCalendarItems(date);
			}

			UpdateActivityStatus(false);
		}
		finally
		{
			_semaphore.Release();
		}
	}

	private void RefreshCalendarItems(DateTime date)
	{
		var tempDaysGrid = new Grid
		{
			BackgroundColor = BorderColor,
			HorizontalOptions = LayoutOptions.Center,
			ColumnSpacing = 1.0,
			RowSpacing = 1.0,
			Padding = 1.0
		};
		tempDaysGrid.AddColumns(7, GridUnitType.Star);

		var currentYear = date.Year;
		var currentMonth = date.Month;

		var beginningOfMonth = new DateTime(currentYear, currentMonth, 1);
		// This maps DayOfWeek (Sunday = 0) to Monday-first columns. Sunday gives (0+6)%7 = 6 and
		// Wednesday gives (3+6)%7 = 2.
		var dayInWeekIndex = ((int)beginningOfMonth.DayOfWeek + 6) % 7;

		// The result is -1 when the month starts on a Monday, so the first day's row creation
		// below raises it to 0. Otherwise row 0 already exists and holds the leading days.
		var weekIndex = BuildDaysFromPreviousMonth(tempDaysGrid, beginningOfMonth,
			currentYear, currentMonth, dayInWeekIndex);

		var hasStats = Statistics != null && Statistics.Any();

		var nbDaysInMonth = DateTime.DaysInMonth(currentYear, currentMonth);

		var currentDateTime = DateTime.Now.Date;
		var isCurrentMonth = currentDateTime.Month == currentMonth && currentDateTime.Year == currentYear;
		var currentDay = currentDateTime.Day;

		var dateSelected = CurrentDate.Month == currentMonth && CurrentDate.Year == currentYear;
		var daySelected = CurrentDate.Day;

		for (var dayIndex = 1; dayIndex <= nbDaysInMonth; dayIndex++)
		{
			// A new row starts each time the column wraps to Monday. For a month that starts on a
			// Wednesday, day 6 opens row 1.
			if (dayInWeekIndex == 0)
			{
				tempDaysGrid.AddRow(RowHeight);
				weekIndex++;
			}

			var dayBox = new BoxView { BackgroundColor = Colors.White };
			var dayRecognizer = new PanGestureRecognizer();
			dayRecognizer.PanUpdated += DayPanelSwipeRecognizer;
			dayBox.GestureRecognizers.Add(dayRecognizer);
			// The order of these calls sets the layers: white box, selected circle, today circle,
			// button, badge, with later ones on top.
			tempDaysGrid.Add(dayBox, dayInWeekIndex, weekIndex);

			if (dateSelected && daySelected == dayIndex)
				tempDaysGrid.Add(BuildCircle(Colors.Transparent, CurrentDayCircleColor), dayInWeekIndex, weekIndex);

			if (isCurrentMonth && currentDay == dayIndex)
				tempDaysGrid.Add(BuildCircle(TodayStrokeColor, Colors.Transparent), dayInWeekIndex, weekIndex);

			tempDaysGrid.Add(BuildCalendarDayButton(dayInWeekIndex, currentYear, currentMonth, dayIndex),
				dayInWeekIndex, weekIndex);

			if (hasStats)
			{
				var day = Statistics.FirstOrDefault(x => x.Day == dayIndex);
				if (day != null)
					tempDaysGrid.Add(BuildBadge(day.Stat), dayInWeekIndex, weekIndex);
			}

			// Moves to the next column and wraps Sunday (6) back to Monday (0). After the last day
			// this is the first empty column.
			dayInWeekIndex = dayInWeekIndex == 6 ? 0 : dayInWeekIndex + 1;
		}

		BuildDaysForNextMonth(tempDaysGrid, currentYear, currentMonth, dayInWeekIndex, weekIndex);

		UpdateCalendarContent(date, tempDaysGrid);
	}
	
	public void UpdateActivityStatus(bool isRunning)
	{
		App.InvokeOnMainThread(() =>
		{
			_activityIndicator.IsRunning = isRunning;
			_activityIndicator.IsVisible = isRunning;
		});
	}

	private void UpdateCalendarDateTitle(DateTime date)
	{
		// The title shows the full month name when the shown year is the current year; otherwise
		// it shows the short month and a two-digit year.
		_calendarHeaderLabel.Text =
			date.ToString(date.Year == DateTime.Now.Year ? "MMMM" : "MMM yy", Extensions.CultureInfoExtension.DateTimeUpperCase);
	}

	private void UpdateCalendarContent(DateTime date, View tempDaysGrid)
	{
		App.InvokeOnMainThread(() =>
		{
			UpdateCalendarDateTitle(date);
			_daysPanel.Content = tempDaysGrid;
		});
	}

	private int BuildDaysFromPreviousMonth(Grid tempDaysGrid, DateTime beginningOfMonth,
		int currentYear, int currentMonth, int dayInWeekIndex)
	{
		if (dayInWeekIndex == 0)
			return -1;

		// Going back dayInWeekIndex days gives the date in column 0. March 2023 starts on a
		// Wednesday (index 2), so the row shows 27 and 28 February. January takes its leading days
		// from December of the year before.
		var beginningOfPreviousMonth = beginningOfMonth.AddDays(-dayInWeekIndex);
		var beginningDayOfPreviousMonth = beginningOfPreviousMonth.Day;
		tempDaysGrid.AddRow(RowHeight);
		//Previous month
		for (var i = 0; i < dayInWeekIndex; i++)
		{
			var dayBox = new BoxView { BackgroundColor = OtherMonthColor };
			var dayRecognizer = new PanGestureRecognizer();
			dayRecognizer.PanUpdated += DayPanelSwipeRecognizer;
			dayBox.GestureRecognizers.Add(dayRecognizer);
			tempDaysGrid.Add(dayBox,
				i, 0);
			tempDaysGrid.Add(currentMonth == 1
				? BuildCalendarDayButton(i, currentYear - 1, 12,
					beginningDayOfPreviousMonth + i)
				: BuildCalendarDayButton(i, currentYear, currentMonth - 1,
					beginningDayOfPreviousMonth + i), i,
				0);
		}

		return 0;
	}

	/// <summary>
	/// Fills columns dayInWeekIndex to 6 with days 1, 2 and so on of the next month. If the month
	/// ends on a Thursday, this gives Friday 1, Saturday 2 and Sunday 3. December rolls over to
	/// January of the next year.
	/// </summary>
	private void BuildDaysForNextMonth(Grid tempDaysGrid, int currentYear, int currentMonth, int dayInWeekIndex,
		int weekIndex)
	{
		// we are on the last day of month
		if (dayInWeekIndex == 0)
			return;

		for (var i = 0; i < 7 - dayInWeekIndex; i++)
		{
			var dayBox = new BoxView { BackgroundColor = OtherMonthColor };
			var dayRecognizer = new PanGestureRecognizer();
			dayRecognizer.PanUpdated += DayPanelSwipeRecognizer;
			dayBox.GestureRecognizers.Add(dayRecognizer);
			tempDaysGrid.Add(dayBox, dayInWeekIndex + i, weekIndex);

			tempDaysGrid.Add(currentMonth == 12 ? BuildCalendarDayButton(dayInWeekIndex + i, currentYear + 1, 1, i + 1) :
				BuildCalendarDayButton(dayInWeekIndex + i, currentYear, currentMonth + 1, i + 1), dayInWeekIndex + i, weekIndex);
		}
	}

	private static AwesomeButtonV6 BuildCalendarAction(Mobile.Core.Views.AwesomeV6.AwesomeCharV6 icon, EventHandler handler)
	{
		var actionButton = new AwesomeButtonV6
		{
			Icon = icon,
			TextColor = Theme.TitleColor,
			FontSize = 20,
		};

		actionButton.Clicked += handler;
		if (DeviceInfo.Platform == DevicePlatform.Android)
			actionButton.WidthRequest = 40;

		return actionButton;
	}

	/// <summary>
	/// i is the grid column, and column 6 (Sunday) gets the Sunday colour.
	/// </summary>
	private Button BuildCalendarDayButton(int i, int year, int month, int day)
	{
		var todayButton = new Button
		{
			TextColor = i == 6 ? SundayTextColor : TextColor,
			Text = day.ToString(),
			BackgroundColor = Colors.Transparent,
			BorderWidth = 0,
		};
		if(DeviceInfo.Platform != DevicePlatform.WinUI)
			todayButton.FontSize = 14;
		todayButton.Clicked += (_, _) =>
		{
			// With no DateSelected subscriber, a tap does nothing and CurrentDate stays unchanged.
			if (DateSelected == null)
				return;
			var date = new DateTime(year, month, day);
			// Setting CurrentDate rebuilds the grid for that date's month, so tapping a day from a
			// neighbouring month moves the view there.
			CurrentDate = date;
			DateSelected(this,true, date);
		};
		return todayButton;
	}

	private View BuildCalendarTitleBar()
	{
		var titleBar = new Grid();
		titleBar.AddColumn(40);
		titleBar.AddColumn(1, GridUnitType.Star);
		titleBar.AddColumn(40);
		titleBar.AddColumn(40);

		var prev = BuildCalendarAction(Mobile.Core.Views.AwesomeV6.AwesomeCharV6.ChevronLeft, async (_, _) =>
		{
			await RefreshForMonth(_dateDisplayed.AddMonths(-1));
		});
		titleBar.Add(prev);

		var next = BuildCalendarAction(Mobile.Core.Views.AwesomeV6.AwesomeCharV6.ChevronRight, async (_, _) =>
		{
			await RefreshForMonth(_dateDisplayed.AddMonths(1));
		});
		titleBar.Add(next, 2);

		// This button changes neither CurrentDate nor the shown month; it only raises DateSelected
		// with false and the time from IDateTimeService.
		var today = BuildCalendarAction(Mobile.Core.Views.AwesomeV6.AwesomeCharV6.CalendarDays, (_, _) =>
		{
			var date = MobileUnity.Resolve<IDateTimeService>().Now;
			DateSelected?.Invoke(this,false,date);
		});
		titleBar.Add(today, 3);

		_calendarHeaderLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center,
			BackgroundColor = Colors.Transparent,
			TextColor = Theme.TitleColor,
			FontSize = 20
		};

		_activityIndicator = new ActivityIndicator
		{
			HeightRequest = 24,
			IsRunning = false,
			IsVisible = false
		};

		var stackCal = new StackLayout
		{
			HorizontalOptions = LayoutOptions.Center,
			Orientation = StackOrientation.Horizontal,
			Children = { _calendarHeaderLabel, _activityIndicator }
		};

		titleBar.Add(stackCal, 1);

		return titleBar;
	}

	private View BuildCalendarHeader()
	{
		// The weekday labels use the same Monday-first columns as the day grid. Swipes move and
		// fade this grid together with the day panel.
		_daylabelsGrid = new Grid
		{
			BackgroundColor = BorderColor,
			Padding = new Thickness(0, 0, 0, 0),
			ColumnSpacing = 0.0,
			RowSpacing = 0.0
		};
		_daylabelsGrid.AddRow(24);
		_daylabelsGrid.AddColumns(7, GridUnitType.Star);

		_daylabelsGrid.Add(BuildCalendarHeaderItem("Lun."), 0, 0);
		_daylabelsGrid.Add(BuildCalendarHeaderItem("Mar."), 1, 0);
		_daylabelsGrid.Add(BuildCalendarHeaderItem("Mer."), 2, 0);
		_daylabelsGrid.Add(BuildCalendarHeaderItem("Jeu."), 3, 0);
		_daylabelsGrid.Add(BuildCalendarHeaderItem("Ven."), 4, 0);
		_daylabelsGrid.Add(BuildCalendarHeaderItem("Sam."), 5, 0);
		_daylabelsGrid.Add(BuildCalendarHeaderItem("Dim.",true), 6, 0);

		return _daylabelsGrid;
	}

	private View BuildCalendarHeaderItem(string dateLabel, bool isSunday = false)
	{
		var label = new Label
		{
			TextColor = isSunday ? SundayTextColor : TextColor,
			Text = dateLabel,
			HorizontalOptions = LayoutOptions.Center
		};
		var grid = new Grid { BackgroundColor = CalendarBackgroundColor };
		grid.Children.Add(label);

		var recognizer = new PanGestureRecognizer();
		recognizer.PanUpdated += DayPanelSwipeRecognizer;
		grid.GestureRecognizers.Add(recognizer);
		return grid;
	}

	/// <summary>
	/// The size is 35 on iOS and 40 elsewhere. A filled circle marks the selected day and an
	/// outlined one marks today, and both stack when they fall on the same day.
	/// </summary>
	private static View BuildCircle(Color strokeColor, Color backgroundColor)
	{
		var isIos = DeviceInfo.Platform == DevicePlatform.iOS;
		var radius = isIos ? 35 : 40;
		return new Ellipse
		{
			Stroke = strokeColor,
			Fill = backgroundColor,
			WidthRequest = radius,
			HeightRequest = radius,
			Margin = new Thickness(2),
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
	}

	/// <summary>
	/// Builds an 18×14 rounded rectangle with the number on top, placed in the top-right corner of
	/// the day cell.
	/// </summary>
	private View BuildBadge(int val)
	{
		var backgroundNotification = new Rectangle
		{
			RadiusX = 6,
			RadiusY = 6,
			Fill = BadgeColor,
			WidthRequest = 18,
			HeightRequest = 14
		};
		var number = new Label
		{
			Text = val.ToString(),
			TextColor = Colors.White,
			HorizontalTextAlignment = TextAlignment.Center,
			HorizontalOptions = LayoutOptions.End
		};
		if (DeviceInfo.Platform != DevicePlatform.WinUI)
		{
			// Single-digit values are shifted right so they sit inside the badge, by 4 units here
			// and 6 on WinUI.
			var e = val < 10 ? 4 : 0;
			number.Margin = new Thickness(e, -3, 0, 0);
		}
		else
		{
			number.FontSize = 12;
			var e = val < 10 ? 6 : 2;
			number.Margin = new Thickness(e,DeviceInfo.Platform==DevicePlatform.Android ? -2 : 0,  0, 0);
		}
		var corners = new AbsoluteLayout
		{
			WidthRequest = 20,
			HeightRequest = 15,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Start,
			Padding = new Thickness(0, 1, 0, 0),
			Children = { backgroundNotification, number }
		};
		return corners;
	}
	#endregion
}
