/*
 * A SkiaSharp view that draws a day agenda: hour labels and row lines down the left, one column
 * per AgendaDayModel, and a rounded box for each appointment. Setting AppointmentsInfo calls
 * Refresh, which builds the hour settings once and asks for a repaint. Each paint clears the
 * canvas, draws the grid, then draws the boxes. The grid pass sets the scaling factor and column
 * width that the box pass and AgendaSlotCanvas then use. The boxes drawn are kept in _slots so
 * CheckForTouches can find which one was tapped.
 */
using System.Collections.Generic;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Local;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Agenda;
using Mobile.Core.Views.Materials;
using Color = Microsoft.Maui.Graphics.Color;

namespace LannoTix.Core.Views.Xaml.Agenda.Canvas;

public class AgendaCanvas : SKCanvasView
{
    public static readonly BindableProperty AppointmentsInfoProperty = BindableProperty.Create(
        nameof(AppointmentsInfo),
        typeof(IList<AgendaDayModel>),
        typeof(AgendaCanvas),
        default(IList<AgendaDayModel>),
        BindingMode.OneWay);

    private AgendaInfoModel? _agendaInfo;
    /// <summary>
    /// Static, so one AgendaPaints is shared by every AgendaCanvas, built with the scaling factor
    /// of the first canvas that paints appointments.
    /// </summary>
    private static AgendaPaints? _agendaPaints;
    private bool _isInitialize;
    private float _colWidthSkiaUnit; // Width - first column width
    private float _firstColumnWidthSkiaUnit;
    /// <summary>
    /// One array per day column, indexed by the appointment's place in that day's time slot list;
    /// entries for skipped appointments stay null.
    /// </summary>
    private AgendaSlotCanvas[][] _slots = null!;

    private readonly SKColor _grey500;
    private readonly SKColor _grey200;
    private readonly SKSize _radius;
    private int _nbColumns;
    private float _scalingFactor;

    public IList<AgendaDayModel> AppointmentsInfo
    {
        get => (IList<AgendaDayModel>)GetValue(AppointmentsInfoProperty);
        set
        {
            // Setting an equal value does nothing, so no repaint is requested.
            if (Equals(AppointmentsInfo, value))
            {
                return;
            }

            SetValue(AppointmentsInfoProperty, value);
            OnPropertyChanged();
        }
    }

    public AgendaCanvas()
    {
        _grey500 = Color.FromArgb(MaterialHelper.EnumToString(MaterialColorEnum.Grey500)).ToSKColor();
        _grey200 = Color.FromArgb(MaterialHelper.EnumToString(MaterialColorEnum.Grey200)).ToSKColor();
        _radius = new SKSize(5f, 5f);
    }

    private void Initialize()
    {
        // AgendaInfoModel is built once, on the first refresh or paint, so later changes to the
        // user settings do not alter rows or hours here.
        if (_isInitialize)
            return;
        _isInitialize = true;
        UserSettings settings = UserSettings.Current;
        _agendaInfo = new AgendaInfoModel(settings);

        // Height is in device-independent units: rows per hour times row height times hours, plus
        // 140. With RowHeight 30, Step 4, hours 8 to 20: 30 * 4 * 12 + 140 = 1580.
        HeightRequest = _agendaInfo.RowHeight * _agendaInfo.Step * (_agendaInfo.EndHour - _agendaInfo.StartHour) + 140;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        if (propertyName == nameof(AppointmentsInfo))
        {
            Refresh();
        }

        base.OnPropertyChanged(propertyName);
    }

    public void Refresh()
    {
        Initialize();

        InvalidateSurface();
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        // Never below 1, so the column width division in BuildGrid never divides by zero, and an
        // empty agenda still draws one column.
        _nbColumns = AppointmentsInfo?.Any() == true ? AppointmentsInfo.Count : 1;

        Initialize();

        // Clears the previous frame, since each paint redraws everything.
        e.Surface.Canvas.Clear();
        BuildGrid(e);
        BuildAgenda(e);

        base.OnPaintSurface(e);
    }

    private void BuildGrid(SKPaintSurfaceEventArgs e)
    {
        SKImageInfo info = e.Info;
        SKCanvas canvas = e.Surface.Canvas;

        // Converts the device-independent sizes of _agendaInfo into canvas pixels. Later passes in
        // this paint rely on this value.
        _scalingFactor = PointExtensions.ScalingFactor(this);
        float textSize = 18 * _scalingFactor;
        _firstColumnWidthSkiaUnit = 55 * _scalingFactor;

        var textPaint = new SKPaint
        {
            Color = _grey500,
            TextSize = textSize,
        };

        var linePaint = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            Color = _grey200,
            StrokeWidth = 1 * _scalingFactor,
        };

        for (int hour = _agendaInfo.StartHour; hour < _agendaInfo.EndHour; hour++)
        {
            // With StartHour 8, Step 4, RowHeight 30 and a scaling factor of 2, the 9:00 row
            // starts at 1 * 4 * 30 * 2 = 240 pixels.
            float hourYPos = (hour - _agendaInfo.StartHour) * _agendaInfo.Step * _agendaInfo.RowHeight * _scalingFactor;
            canvas.DrawText($"{hour}:00", 5 * _scalingFactor, hourYPos + textSize, textPaint);

            for (int step = 0; step < _agendaInfo.Step; step++)
            {
                float minutesYPos = hourYPos + step * _agendaInfo.RowHeight * _scalingFactor;
                // The hour line crosses the label column; the lines between hours start after it.
                canvas.DrawLine(
                    step == 0 ? 0 : _firstColumnWidthSkiaUnit, minutesYPos,
                    info.Width, minutesYPos,
                    linePaint);
            }
        }

        // With a 1080-pixel width, a label column of 55 * 2 = 110 and 7 days, each column is 970 /
        // 7, about 138.6 pixels.
        _colWidthSkiaUnit = (info.Width - _firstColumnWidthSkiaUnit) / _nbColumns;
        // Stored back in device-independent units on _agendaInfo, which is passed to
        // AgendaSlotHelper and to each AgendaSlotCanvas.
        _agendaInfo.ColumnWidth = _colWidthSkiaUnit / _scalingFactor;
        
        // Runs to _nbColumns inclusive, giving one more line than there are columns, so both outer
        // edges get a line.
        for (int colNum = 0; colNum <= _nbColumns; colNum++)
        {
            var xPos = colNum == _nbColumns 
                ? _firstColumnWidthSkiaUnit + (colNum * _colWidthSkiaUnit) - (1 * _scalingFactor) // on the last line, x is a little too far on the right
                : _firstColumnWidthSkiaUnit + (colNum * _colWidthSkiaUnit);
            
            canvas.DrawLine(
                xPos, 0,
                xPos, info.Height,
                linePaint);
        }
    }

    private void BuildAgenda(SKPaintSurfaceEventArgs e)
    {
        SKCanvas canvas = e.Surface.Canvas;

        if (AppointmentsInfo?.Any() != true)
        {
            // An empty array keeps CheckForTouches working and makes it return null.
            _slots = new AgendaSlotCanvas[0][];
            return;
        }

        if (_agendaPaints is null)
        {
            _agendaPaints = new AgendaPaints(_scalingFactor);
        }

        var slotHelper = new AgendaSlotHelper(_agendaInfo);
        // Read from the current settings on every paint, unlike the hour settings fixed in
        // Initialize.
        _agendaInfo.AgendaColor = UserSettings.Current.AgendaColor;

        _slots = new AgendaSlotCanvas[AppointmentsInfo.Count][];
        for (int dayOfWeek = 0; dayOfWeek < AppointmentsInfo.Count; dayOfWeek++)
        {
            AgendaDayModel agendaDayModel = AppointmentsInfo[dayOfWeek];
            int appointmentsCount = agendaDayModel.Appointments.Count();
            _slots[dayOfWeek] = new AgendaSlotCanvas[appointmentsCount];

            if (appointmentsCount == 0)
            {
                continue;
            }

            // Time slots are built for the day first, then positioned, before any box is created
            // from them.
            TimeSlotWrapperModel timeSlotWrapperModel = slotHelper.ComputeTimeSlotsForDay(agendaDayModel.Appointments);
            slotHelper.ComputeSlotPosition(timeSlotWrapperModel);

            for (int appointmentIdx = 0; appointmentIdx < timeSlotWrapperModel.TimeSlotModels.Count; appointmentIdx++)
            {
                TimeSlotModel timeSlotModel = timeSlotWrapperModel.TimeSlotModels[appointmentIdx];
                DateTime startTime = timeSlotModel.Appointment.StartDateTime;
                DateTime endTime = timeSlotModel.Appointment.EndDateTime;
                
                if (startTime.Hour < _agendaInfo.StartHour)
                {
                    // Skips appointments that end at or before StartHour:00. With StartHour 8,
                    // 7:00 to 8:00 is skipped, while 7:00 to 8:30 is kept and its start moved to
                    // 8:00.
                    if (endTime.Hour <= _agendaInfo.StartHour && !(endTime.Hour == _agendaInfo.StartHour && endTime.Minute > 0))
                    {
                        continue;
                    }
                    
                    // Changes the appointment's own start time, not a copy held by the canvas.
                    timeSlotModel.Appointment.StartDateTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, _agendaInfo.StartHour, 0, 0);
                }
                
                // With EndHour 20, 19:00 to 21:00 is cut to 19:00 to 20:00, while 20:30 to 21:00
                // is skipped, because its start hour is at or after EndHour.
                if (timeSlotModel.Appointment.EndDateTime.Hour > _agendaInfo.EndHour)
                {
                    if (startTime.Hour >= _agendaInfo.EndHour)
                    {
                        continue;
                    }
                    
                    timeSlotModel.Appointment.EndDateTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, _agendaInfo.EndHour, 0, 0);
                }
                
                // The slot is positioned, then drawn, then stored, so _slots only holds boxes that
                // were drawn on this paint.
                var slot = new AgendaSlotCanvas(timeSlotModel, _agendaInfo, _agendaPaints, dayOfWeek, _scalingFactor);
                slot.PositionBox();
                slot.Draw(canvas, _radius);
                _slots[dayOfWeek][appointmentIdx] = slot;
            }
        }
    }

    /// <summary>
    /// Coordinates are in canvas pixels, the same units as the slot bounds; null filtering skips
    /// entries left empty for appointments outside the hours.
    /// </summary>
    public AgendaSlotCanvas? CheckForTouches(double xSkia, double ySkia)
    {
        var slots = _slots.SelectMany(x => x).Where(x => x != null);
        // The first drawn slot containing the touched point is returned, even when two slots
        // share it, for example on a shared edge.
        return slots.FirstOrDefault(a => xSkia >= a.X
            && xSkia <= a.XMax
            && ySkia >= a.Y
            && ySkia <= a.YMax);
    }
}
