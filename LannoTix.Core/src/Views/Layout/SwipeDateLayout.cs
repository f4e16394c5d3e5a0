/*
 * Draws an endlessly scrollable horizontal strip of day cells, each 60 by 60, where a pixel offset
 * decides which day sits at the left edge. Offset 0 puts today there, and each +60 moves the strip
 * one day earlier. Pan gestures feed the offset, and a release adds a decaying fling animation.
 * Every change reruns LayoutChildren, which rebinds a fixed pool of DateInfoView children to the
 * dates now in view. Taps map an x position back to a date with the same arithmetic and raise
 * DateSelected, and reaching the loaded ItemsSource bounds raises UpdateDateInfoRequest for 30
 * more days on that side.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Views.Xaml.Agenda;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using DateInfo = LannoTix.Core.Models.Ui.DateInfo;

namespace LannoTix.Core.Views.Layout;

public class SwipeDateLayout : Microsoft.Maui.Controls.Compatibility.Layout<View>
{
    public delegate void DateSelectedHandler(DateTime date);

    public delegate void UpdateDateInfoRequestHandler(DateTime startdate, DateTime endDate);

    /// <summary>
    /// A new value is acted on in OnPropertyChanged, which scrolls the strip so that date becomes
    /// the leftmost cell.
    /// </summary>
    public static readonly BindableProperty CurrentDateProperty = BindableProperty.Create(propertyName: "CurrentDate",
        returnType: typeof(DateTime?),
        declaringType: typeof(SwipeDateLayout),
        defaultValue: default(DateTime),
        defaultBindingMode: BindingMode.OneWay
    );

    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource",
        returnType: typeof(IEnumerable<DateInfo>),
        declaringType: typeof(SwipeDateLayout),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay
    );

    private const int ViewHeight = 60;

    private const int ChildWidth = 60;
    /// <summary>
    /// _offset is the settled scroll position in pixels, _currentOffset is the running pan's
    /// TotalX, and _previousOffset is the TotalX of the previous pan frame; layout always uses
    /// _offset + _currentOffset.
    /// </summary>
    private double _offset;
    private double _currentOffset;
    private double _previousOffset;

    private double _width;

    /// <summary>
    /// _startDate and _endDate are the earliest and latest DateTime in ItemsSource, set by
    /// SetDateBounds; scrolling past them triggers UpdateDateInfoRequest.
    /// </summary>
    private DateTime _startDate;

    private DateTime _endDate;

    // Date minimale pour laquelle les dateInfo sont récupérés 
    private DateTime _lastMinDateRequest;

    // Date maximale pour laquelle les dateInfo sont récupérés 
    private DateTime _lastMaxDateRequest;

    /// <summary>
    /// Day to highlight, kept in step with CurrentDate and with SelectedDateInfo whenever that is
    /// set to a non-null value.
    /// </summary>
    private DateTime _selectedDate;

    private bool _isInitialized;

    private DateInfo _selectedDateInfo;

    public DateInfo SelectedDateInfo
    {
        get => _selectedDateInfo;
        // A null assignment clears the info but leaves _selectedDate as it was, so a later layout
        // still highlights that day.
        private set
        {
            if (Equals(_selectedDateInfo, value)) return;
            _selectedDateInfo = value;
            OnPropertyChanged();
            if (value is not null)
                _selectedDate = value.DateTime;
        }
    }

    public event DateSelectedHandler? DateSelected;

    public event UpdateDateInfoRequestHandler? UpdateDateInfoRequest;

    public DateTime CurrentDate
    {
        get => (DateTime)GetValue(CurrentDateProperty);
        set
        {
            // OnPropertyChanged is called again after SetValue, so the CurrentDate handler can run
            // twice for one assignment; its _selectedDate check makes the second run return early.
            if (DateTime.Equals(CurrentDate, value)) return;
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

    private INotifyCollectionChanged? _observableCollection;

    public SwipeDateLayout()
    {
        IsClippedToBounds = true;
        var panRecognizer = new PanGestureRecognizer();
        panRecognizer.PanUpdated += PanGestureRecognizerOnPanUpdated;
        GestureRecognizers.Add(panRecognizer);

        var tapRecognizer = new TapGestureRecognizer();
        tapRecognizer.Tapped += (_, e) =>
        {
            // GetPosition can yield null, and such a tap is ignored.
            if (e?.GetPosition(this) is { } position)
                LocatedTappedRecognizerOnTapped((float)position.X, (float)position.Y);
        };
        GestureRecognizers.Add(tapRecognizer);
    }

    /*
     * Animation
     */
    public void AnimateScroll()
    {
        // Each frame adds (0.5 - x) * 5 pixels: positive while eased progress x is under one half
        // and negative after, so the strip moves one way and comes back near where it began.
        var animationCentered = new Animation(delegate(double x)
        {
            _offset += (0.5 - x) * 5;
            InvalidateLayout();
        });
        animationCentered.Commit(this, "drawGraph", length: 1000, easing: Easing.SinInOut);
    }

    public void ReDraw()
    {
        ResetItems();
    }

    /// <summary>
    /// Recomputes _startDate and _endDate without resetting the request marks, so dates added after
    /// an UpdateDateInfoRequest widen the bounds without re-asking for ranges already requested.
    /// </summary>
    private void ItemSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        SetDateBounds(false);

        InvalidateLayout();
    }

    private void PanGestureRecognizerOnPanUpdated(object? sender, PanUpdatedEventArgs panUpdatedEventArgs)
    {
        if (panUpdatedEventArgs.StatusType == GestureStatus.Completed)
        {
            // Folds the finished pan into _offset and zeroes _currentOffset, so their sum and the
            // drawn position stay unchanged at release.
            _offset += _currentOffset;
            // Speed is the last frame's movement, forced to point in the overall pan direction:
            // frames at TotalX 100 then 112 give 12, so the fling adds about 12 px on its first
            // frame and tapers to 0 as x reaches 1.
            var speed = _currentOffset - _previousOffset;
            var direction = _currentOffset > 0 ? 1 : -1;
            speed = direction * Math.Abs(speed);
            _currentOffset = 0;
            _previousOffset = 0;
            InvalidateLayout();
            var animationCentered = new Animation(delegate (double x)
            {
                _offset += (1 - x) * speed;
                InvalidateLayout();
            }
                     );
            animationCentered.Commit(this, "drawGraph", length: 1000, easing: Easing.SinOut);
            return;
        }

        // Running stores TotalX, which is measured from where the pan began; other statuses end
        // here.
        if (panUpdatedEventArgs.StatusType != GestureStatus.Running) return;
        _previousOffset = _currentOffset;
        _currentOffset = panUpdatedEventArgs.TotalX;
        InvalidateLayout();
    }

    private void LocatedTappedRecognizerOnTapped(float xPosition, float yPosition)
    {
        // Inverse of LayoutChildren: a cell drawn at x = offset - 60k + 60i shows today - k + i,
        // and Floor((x - offset) / 60) gives i - k. With offset 90 and a tap at x 50, Floor(-40 /
        // 60) = -1, which is yesterday.
        var indexSelected = (int)Math.Floor((xPosition - (_offset + _currentOffset)) / ChildWidth);
        var selectedDate = DateTime.Now.Date.AddDays(indexSelected);
        SetSelectedItem(selectedDate);
        DateSelected?.Invoke(selectedDate);
    }

    /// <summary>
    /// Unflags the previous selection, then flags the visible DateInfoView bound to selectedDate;
    /// if no visible cell shows that date, SelectedDateInfo keeps its old, now unflagged value.
    /// </summary>
    private void SetSelectedItem(DateTime selectedDate)
    {
        if (SelectedDateInfo is not null)
            SelectedDateInfo.IsSelected = false;
        foreach (var child in Children)
        {
            if (!child.IsVisible)
                continue;
            if(child is DateInfoView dv && dv.DateInfo is not null)
            {
               
                if(dv.DateInfo.DateTime == selectedDate)
                {
                    dv.DateInfo.IsSelected = true;
                    SelectedDateInfo = dv.DateInfo;
                }
            }
        }
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        switch (propertyName)
        {
            case "CurrentDate":
            {
                // The first CurrentDate value only builds the cell pool and leaves _offset
                // untouched.
                if (!_isInitialized)
                {
                    _isInitialized = true;
                    _selectedDate = CurrentDate.Date;
                    ResetItems();
                    return;
                }

                if (_selectedDate == CurrentDate.Date)
                    return;
                if(SelectedDateInfo is not null)
                {
                    SelectedDateInfo.IsSelected = false;
                    SelectedDateInfo = null;
                }
                _selectedDate = CurrentDate.Date;
                // Puts the chosen day at the left edge: a CurrentDate three days ago gives
                // diffDays 3 and _offset 180, so LayoutChildren starts at today - 3 with x =
                // NegMod(180, 60) = 0.
                var diffDays = (DateTime.Now.Date - CurrentDate.Date).Days;

                _offset = diffDays * ChildWidth;
                InvalidateLayout();
                break;
            }
            case "ItemsSource":
                SetObservableHandler();
                InvalidateLayout();
                break;
        }

        base.OnPropertyChanged(propertyName);
    }


    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
        return new SizeRequest(new Size(widthConstraint, ViewHeight));
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
        _width = width;


        var currentOffset = _offset + _currentOffset;

        // Si l'offset est positif on prend la fin de la première plage affichée (soit le premier décalage après offset par tranche de ChildWidth)
        // Sinon on prend le début de la dernière plage affichée (soit le dernier décalage avant offset par tranche de ChildWidth)
        var offsetDivision = (int)Math.Ceiling(currentOffset / ChildWidth);

        // De cette date offset, on affiche la date qui la précèdent et toutes celles qui la succèdent pour remplir le layout
        var currentDate = DateTime.Now.Date.AddDays(-offsetDivision);
        if (currentDate == default)
            currentDate = DateTime.Now.Date;

        var offsetCalcul = NegMod(currentOffset, ChildWidth);

        var nbChild = Children.Count;

        // Near the start of the loaded data, asks for the 30 days up to the first visible date and
        // moves _lastMinDateRequest 30 days back, so later layouts in the same scroll don't repeat
        // the request until the strip passes that mark.
        if (currentDate <= _startDate && currentDate < _lastMinDateRequest)
        {
            _lastMinDateRequest = currentDate.AddDays(-30);
            UpdateDateInfoRequest?.Invoke(currentDate.AddDays(-30), currentDate);
        }
        // Whole cells that fit plus two for the partly visible edges: width 390 gives 6 + 2 = 8.
        var nbDayVisible = (int)width / ChildWidth + 2;

        // The child index works out to Mod(i - offsetDivision, nbDayVisible), the date's distance
        // from today modulo the cell count, so while the width holds each date stays on the same
        // child and SetDateInfo can skip rebinding it.
        var offsetChildIndex = nbDayVisible - Mod(offsetDivision, nbDayVisible);

        for (var i = 0; i < nbDayVisible; i++)
        {
            var indexChild = Mod(offsetChildIndex + i, nbDayVisible);
            if (indexChild >= nbChild)
                continue; // Même s'il ne devrait pas y'avoir de soucis normalement
            var child = Children[indexChild];
            if (!child.IsVisible)
                continue;
            if (child is not DateInfoView dateView)
                continue;

            SetDateInfo(dateView, currentDate);
            LayoutChildIntoBoundingRegion(child, new Rect(new Point(offsetCalcul + i * ChildWidth, 0), new Size(ChildWidth, ViewHeight)));
            currentDate = currentDate.AddDays(1);
            
        }

        // currentDate has advanced one day per placed cell; past the end of the loaded data, or
        // before any bounds exist, it asks for the next 30 days and pushes _lastMaxDateRequest
        // ahead so the request is not repeated each frame.
        if (currentDate >= _endDate || _endDate == default)
        {
            if (currentDate > _lastMaxDateRequest)
            {
                _lastMaxDateRequest = currentDate.AddDays(30);
                UpdateDateInfoRequest?.Invoke(currentDate, currentDate.AddDays(30));
            }
        }
    }

    /// <summary>
    /// A cell already bound to this date with a view-model DateInfo keeps it and only gets its
    /// selection flag set. Otherwise the date is found in ItemsSource by a linear scan, or a bare
    /// DateInfo is made, and bound at width 60. The first path sets SelectedDateInfo only when it
    /// is null; the second sets it on the selected day.
    /// </summary>
    private void SetDateInfo(DateInfoView dateInfoView, DateTime currentDate)
    {
        if (dateInfoView.DateInfo.DateTime == currentDate)
        {
            if (dateInfoView.DateInfo.IsFromViewModel)
            {
                if (_selectedDate == currentDate)
                {
                    if (SelectedDateInfo is null)
                        SelectedDateInfo = dateInfoView.DateInfo;
                    dateInfoView.DateInfo.IsSelected = true;
                }
                return;
            }
        }
        var itemSource = ItemsSource?.FirstOrDefault(m => m.DateTime == currentDate);

        var di = itemSource ?? new DateInfo(currentDate);
        if (_selectedDate == currentDate)
        {
            di.IsSelected = true;
            SelectedDateInfo = di;
        }
        dateInfoView.SetDateInfo(di, ChildWidth);
    }

    private void ResetItems()
    {
        // Rebuilds the pool with one cell for each step of 60 from 0 through App.MaxWidth + 120,
        // each dated default(DateTime), so no cell matches a real date and the next layout binds
        // them all.
        Children.Clear();
        var currentDate = default(DateTime);
       
        for (var i = 0; i <= App.MaxWidth+120 ; i += ChildWidth)
        {
            Children.Add(new DateInfoView(new DateInfo(currentDate)));
        }
    }

    private int Mod(int x, int m)
    {
        // Remainder in 0..m-1 even for negative x: Mod(-3, 8) = 5, where % alone gives -3.
        var mod = x % m;
        if (mod >= 0)
            return mod;
        return mod + m;
    }

    private double NegMod(double x, double m)
    {
        // Remainder in (-m, 0], the x of the first cell: NegMod(90, 60) = -30, NegMod(-30, 60) =
        // -30, NegMod(120, 60) = 0.
        var mod = x % m;

        return mod <= 0 ? mod : mod - m;
    }

    private void SetObservableHandler()
    {
        // Resets the request marks to CurrentDate for the new source, then moves the
        // CollectionChanged subscription from the old source to the new one, so only the current
        // source triggers a relayout.
        SetDateBounds(true);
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

    // Set Date bounds (min/max)
    private void SetDateBounds(bool reset)
    {
        // With no source the previous bounds stay; an empty source collapses both bounds to
        // CurrentDate.
        if (ItemsSource is null)
            return;
        if (reset)
        {
            _lastMinDateRequest = CurrentDate;
            _lastMaxDateRequest = CurrentDate;
        }

        if (ItemsSource.Any())
        {
            _startDate = ItemsSource.Min(x => x.DateTime);
            _endDate = ItemsSource.Max(x => x.DateTime);
        }
        else
        {
            _startDate = CurrentDate;
            _endDate = CurrentDate;
        }
    }
}
