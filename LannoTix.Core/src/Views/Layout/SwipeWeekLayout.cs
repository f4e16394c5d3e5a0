/*
 * Shows one page of days across the full width, a week from Monday or, when NbDays is 2 to 4, that
 * many days from CurrentDate, and pages through them by horizontal swipe. The control is its own
 * layout manager: Measure fixes the height at 60, and ArrangeChildren places eight recycled
 * DateInfoView cells from _startWeek shifted by the drag offset, flagging holidays for the
 * office's region. Releasing a drag past 40 px moves CurrentDate by one page, slides the old page
 * out, then snaps _startWeek and _offset to the new page; a shorter drag springs back. Taps pick a
 * day of the resting page and raise DateSelected.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Views.Xaml.Agenda;
using Mobile.Core.Extensions;
using LannoTix.Core.Helpers;
using DateInfo = LannoTix.Core.Models.Ui.DateInfo;

namespace LannoTix.Core.Views.Layout;

public partial class SwipeWeekLayout : Microsoft.Maui.Controls.Layout, ILayoutManager
{
    public delegate void DateSelectedHandler(DateTime date);


    /// <summary>
    /// Two-way, so days chosen by swipe or tap through SetDate flow back to the binding.
    /// </summary>
    public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create(propertyName: "CurrentDate",
        returnType: typeof(DateTime?),
        declaringType: typeof(SwipeWeekLayout),
        defaultValue: default(DateTime),
        defaultBindingMode: BindingMode.TwoWay
    );

    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource",
        returnType: typeof(IEnumerable<DateInfo>),
        declaringType: typeof(SwipeWeekLayout),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay
    );

    public static readonly BindableProperty NbDaysProperty = BindableProperty.Create(propertyName: "NbDays",
        returnType: typeof(int),
        declaringType: typeof(SwipeWeekLayout),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay
    );
    /// <summary>
    /// Cell width in pixels, recomputed from Width by SetChildWidth; 60 holds only until a usable
    /// width arrives.
    /// </summary>
    private double _childWidth = 60;


    private const int ViewHeight = 60;

    /// <summary>
    /// Minimum drag in pixels for a release to change page.
    /// </summary>
    private const int SwipeThreshold = 40;

    /// <summary>
    /// _offset is the drag or animation shift in pixels applied to every cell; _weekShift counts
    /// completed swipes (+1 right, -1 left) and rotates which child shows which date.
    /// </summary>
    private double _offset;
    private int _weekShift;


    /// <summary>
    /// First day of the resting page; held still while a page animation runs, so the animation
    /// slides from the old page.
    /// </summary>
    private DateTime _startWeek;

    private bool _isInitialized;
    private bool _isAnimationRunning;
    /// <summary>
    /// Date part of CurrentDate, used for selection and for the setter's no-change test.
    /// </summary>
    private DateTime _currentDate;

    private readonly HolidayRegion _region;

    /// <summary>
    /// _lastStartDate and _lastHolidays cache holidays from the first drawn day to eight days
    /// later, so arrange passes with the same start date skip the lookup.
    /// </summary>
    private DateTime _lastStartDate;

    private IEnumerable<Holiday> _lastHolidays = Enumerable.Empty<Holiday>();

    /// <summary>
    /// Returning the control itself routes measuring and arranging to its own Measure and
    /// ArrangeChildren.
    /// </summary>
    protected override ILayoutManager CreateLayoutManager()
    {
        return this;
    }

    public event DateSelectedHandler? DateSelected;

    public DateTime CurrentDate
    {
        get => (DateTime)GetValue(CurrentDateProperty);
        set
        {
            // OnPropertyChanged is called again after SetValue, so the CurrentDate handler may run
            // twice for one change; both runs compute the same state.
            if (DateTime.Equals(_currentDate, value)) return;
            SetValue(CurrentDateProperty, value);
            OnPropertyChanged();
        }
    }

    public IEnumerable<DateInfo>? ItemsSource
    {
        get => (IEnumerable<DateInfo>)GetValue(ItemsSourceProperty);
        set
        {
            if (Equals(ItemsSource, value)) return;
            SetValue(ItemsSourceProperty, value);
            OnPropertyChanged();
        }
    }

    public int NbDays
    {
        get => (int)GetValue(NbDaysProperty);
        set
        {
            if (NbDays == value) return;
            SetValue(NbDaysProperty, value);
            OnPropertyChanged();
        }
    }

    public SwipeWeekLayout()
    {
        IsClippedToBounds = true;
        // Set before any width is known; SetChildWidth returns false while Width is not positive,
        // so cells stay 60 wide until a Width change arrives.
        NbDays = 7;

        var panRecognizer = new PanGestureRecognizer();
        panRecognizer.PanUpdated += PanGestureRecognizerOnPanUpdated;
        GestureRecognizers.Add(panRecognizer);

        var tapRecognizer = new TapGestureRecognizer();
        tapRecognizer.Tapped += TapRecognizerOnTapped;
        GestureRecognizers.Add(tapRecognizer);
        // Holiday region comes from the current office's country and zip code, with France when no
        // office is set.
        var office = UserSettings.Current.OfficePhysicians?.GetCurrent();
        _region = office != null
            ? HolidaysHelper.GetRegions(office.CountryEnum, office.Zipcode)
            : HolidayRegion.France;
    }

    private void TapRecognizerOnTapped(object? sender, EventArgs e)
    {
        // Events that are not TappedEventArgs or carry no position are ignored.
        var args = e as TappedEventArgs;
        if (args == default)
            return;
        var position = args.GetPosition(this);
        if (position == default)
            return;

        // Uses _startWeek without _offset, so the day comes from the resting page: with cells 50
        // px wide, x = 120 gives index 2, the page's third day.
        var indexSelected = (int)Math.Floor(position.Value.X / _childWidth);
        var selectedDate = _startWeek.AddDays(indexSelected);
        SetDate(selectedDate);
    }

    /*
     * Animation
     */
    public void AnimateScroll()
    {
        var animationCentered = new Animation(delegate(double x)
        {
            // Each frame adds (0.5 - x) * 5 pixels, positive before eased progress reaches one
            // half and negative after, so the days move one way and return near their start.
            _offset += (0.5 - x) * 5;
            InvalidateMeasure();
        });
        animationCentered.Commit(this, "drawGraph", length: 1000, easing: Easing.SinInOut);
    }

    public void ReDraw()
    {
        ResetItems();
    }

    /*
     * Gesture
     */
    private void PanGestureRecognizerOnPanUpdated(object? sender, PanUpdatedEventArgs panUpdatedEventArgs)
    {
        if (panUpdatedEventArgs.StatusType == GestureStatus.Completed)
        {
            // A short drag springs back: multiplying by 1 - x each frame brings the offset to 0 by
            // the end of the 300 ms animation.
            if (Math.Abs(_offset) < SwipeThreshold)
            {
                var animation = new Animation(x =>
                {
                    _offset *= (1 - x);
                    InvalidateMeasure();
                });
                animation.Commit(this, "drawGraph", length: 300, easing: Easing.SinOut);
                return;
            }

            // A drag right (positive offset) goes back one page and a drag left goes forward;
            // speed is the distance still to cover, so _offset ends at exactly one page, direction
            // * swipeNumber * _childWidth.
            var direction = _offset > 0 ? 1 : -1;
            var initialOffset = _offset;
            var swipeNumber = DayNumberToSwipe();
            var speed = direction * swipeNumber * _childWidth - initialOffset;
            // Animation fluide lorsqu'on est en train de lancer l'animation
            _isAnimationRunning = true;

            // CurrentDate changes before the animation, but _isAnimationRunning stops
            // OnPropertyChanged from moving _startWeek, so ArrangeChildren keeps drawing from the
            // old page shifted by _offset.
            var ed = CurrentDate.AddDays(-direction * swipeNumber);
            SetDate(ed);

            // Animation
            InvalidateMeasure();
            var animationCentered = new Animation(x =>
            {
                _offset = initialOffset + x * speed;
                InvalidateMeasure();
            });
            animationCentered.Commit(
                this,
                "drawGraph",
                length: 300,
                easing: Easing.SinOut,
                finished: (_, _) =>
                {
                    // At the end the new page sits at x = 0. For a right swipe of 7 days with 50
                    // px cells, _offset 350 gives offsetDivision -7 and a start of Monday - 7;
                    // after the reset, offsetDivision is 0 and _weekShift is one higher, so i - 7
                    // and i + 1 agree mod 8 and each date keeps its child.
                    _isAnimationRunning = false;
                    _startWeek = GetStartOfWeek();
                    _offset = 0;
                    _weekShift += direction;
                }
            );
            return;
        }

        if (panUpdatedEventArgs.StatusType == GestureStatus.Started)
        {
            // Animation fluide lorsqu'on est en train de lancer l'animation
            if (_isAnimationRunning)
            {
                // Récupérer le début de semaine tout suite
                this.AbortAnimation("drawGraph");
                // A new drag during the page animation stops it and jumps straight to the new
                // page, so dragging starts from a settled state.
                _isAnimationRunning = false;
                _startWeek = GetStartOfWeek();
                _offset = 0;
            }

            InvalidateMeasure();
            return;
        }

        if (panUpdatedEventArgs.StatusType != GestureStatus.Running) return;
        // TotalX is measured from the start of the pan, so each drag tracks the finger from zero.
        _offset = panUpdatedEventArgs.TotalX;
        InvalidateMeasure();
    }

    private DateTime GetStartOfWeek()
    {
        // Two to four days page from CurrentDate itself; other counts use the Monday returned by
        // StartOfWeek.
        return NbDays is > 1 and < 5 ? CurrentDate.Date : CurrentDate.StartOfWeek(DayOfWeek.Monday);
    }

    private int DayNumberToSwipe()
    {
        // Page step in days: NbDays for 2 to 4, otherwise 7, so NbDays 5 or 6 shows 5 or 6 cells
        // but swipes by 7.
        return NbDays is > 1 and < 5 ? NbDays : 7;
    }

    private int DayNumberToDisplay()
    {
        // Cells across the width: 7 when NbDays is 1 or less, else NbDays capped at 7, so NbDays 3
        // makes each cell a third of the width.
        if (NbDays <= 1)
            return 7;
        return Math.Min(7, NbDays);
    }

    private void SetDate(DateTime date)
    {
        CurrentDate = date;
        DateSelected?.Invoke(CurrentDate);
    }

    /*
     * Layout
     */

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        switch (propertyName)
        {
            case "CurrentDate":
                // During a page animation _startWeek stays on the old page; the animation's finish
                // handler sets it.
                if (!_isAnimationRunning)
                {
                    _startWeek = GetStartOfWeek();
                }

                _currentDate = CurrentDate.Date;
                // The first value only builds the cell pool.
                if (!_isInitialized)
                {
                    _isInitialized = true;
                    ResetItems();
                    return;
                }

                InvalidateMeasure();

                break;

            case "ItemsSource":
                SetObservableHandler();
                InvalidateMeasure();
                break;

            // A new width or day count resizes cells; a relayout is requested only when the cell
            // width moved by at least 1 px.
            case "Width" or "NbDays":
                if (!_isAnimationRunning)
                {
                    _startWeek = GetStartOfWeek();
                }
                if (SetChildWidth())
                    InvalidateMeasure();
                break;
        }

        base.OnPropertyChanged(propertyName);
    }
    
    private bool SetChildWidth()
    {
        if (Width <= 0 || NbDays == 0)
            return false;
        // Width 392 with seven days gives 56; a later width of 392.5 (56.07 per cell) is under the
        // 1 px step and ignored.
        var newChildWidth = Width / DayNumberToDisplay();
        if (Math.Abs(_childWidth - newChildWidth) < 1)
            return false;
        _childWidth = newChildWidth;
        return true;
    }

    public Size Measure(double widthConstraint, double heightConstraint)
    {
        return new Size(widthConstraint, ViewHeight);
    }

    public Size ArrangeChildren(Rect bounds)
    {
        // Si l'offset est positif on prend la fin de la première plage affichée (soit le premier décalage après offset par tranche de ChildWidth)
        // Sinon on prend le début de la dernière plage affichée (soit le dernier décalage avant offset par tranche de ChildWidth)
        var offsetDivision = (int)-Math.Ceiling(_offset / _childWidth);

        // De cette date offset, on affiche la date qui la précèdent et toutes celles qui la succèdent pour remplir le layout
        var startDate = _startWeek.AddDays(offsetDivision);
        if (_lastStartDate != startDate)
        {
            _lastStartDate = startDate;
            _lastHolidays = HolidaysHelper.NextHolidays(_region, startDate, startDate.AddDays(8));
        }

        var offsetStartCalcul = offsetDivision * _childWidth + _offset;

        // Eight cells cover a seven-day page plus one partly visible edge cell while dragging.
        for (int i = 0; i < 8; i++)
        {
            // Adding offsetDivision keeps a date on the same cell as the drag crosses cell
            // boundaries, and _weekShift carries that across a completed swipe.
            var indexChild = Mod(i + offsetDivision + _weekShift, 8);
            var child = this[indexChild];
            if (child.Visibility != Visibility.Visible)
                continue;
            if(child is not DateInfoView dateView)
                continue;
            var currentDate = startDate.AddDays(i);
            var isHoliday = _lastHolidays.Any(a => a.Date == currentDate);
            var offsetStart = offsetStartCalcul +i * _childWidth;
            child.Arrange(new Rect(offsetStart, 0, _childWidth, ViewHeight));
            
            SetDateInfo(dateView, currentDate, isHoliday);
            child.InvalidateArrange();
        }

        return new Size(bounds.Width, ViewHeight);
    }

    /// <summary>
    /// A cell already holding this date from the view model keeps its DateInfo and only has
    /// selection and day name refreshed. Otherwise the matching ItemsSource entry, or a new
    /// DateInfo, gets the selection and holiday flags and is bound at the current cell width.
    /// </summary>
    private void SetDateInfo(DateInfoView dateInfoView, DateTime date, bool isHoliday)
    {
        if (dateInfoView.DateInfo.DateTime == date)
        {
            if (dateInfoView.DateInfo.IsFromViewModel)
            {
                dateInfoView.DateInfo.IsSelected = _currentDate == date;
                dateInfoView.SetDayName(dateInfoView.DateInfo, _childWidth);
                return;
            }
        }
        // Linear scan per cell on each arrange; the ?. access lets null entries in the source
        // pass.
        var itemSource = ItemsSource?.FirstOrDefault(m => m?.DateTime == date);
        var di = itemSource ?? new DateInfo(date);
        di.IsSelected = _currentDate == date;
        di.IsHoliday = isHoliday;
        dateInfoView.SetDateInfo(di, _childWidth);
    }

    private void ResetItems()
    {
        // Replaces all children with ten cells dated default(DateTime), so the next arrange binds
        // every cell afresh; ArrangeChildren picks among the first eight by index mod 8.
        Clear();
        var currentDate = default(DateTime);
       
        for (var i = 0; i <= 9 ; i++)
        {
            Add(new DateInfoView(new DateInfo(currentDate)));
        }
    }

    private int Mod(int x, int m)
    {
        // Remainder in 0..m-1 even for negative x: Mod(-7, 8) = 1.
        var mod = x % m;
        if (mod >= 0)
            return mod;
        return mod + m;
    }

    private double NegMod(double x, double m)
    {
        var mod = x % m;

        return mod <= 0 ? mod : mod - m;
    }

    private INotifyCollectionChanged? _observableCollection;

    private void ItemSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A change inside the source redraws the days, as a new source does.
        InvalidateMeasure();
    }
   
    private void SetObservableHandler()
    {
        // Moves the CollectionChanged subscription from the previous source to the new one, so
        // only the current source triggers a relayout; a source without change notifications
        // clears the stored reference.
        if (_observableCollection is not null)
            _observableCollection.CollectionChanged -= ItemSourceCollectionChanged;
        
  
        if (ItemsSource is INotifyCollectionChanged obsCollection)
        {
            _observableCollection = obsCollection;
            _observableCollection.CollectionChanged += ItemSourceCollectionChanged;
        }
        else
        {
            _observableCollection = null;
        }
    }
}
