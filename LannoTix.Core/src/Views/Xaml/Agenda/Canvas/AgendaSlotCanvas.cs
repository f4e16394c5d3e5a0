/*
 * Lays out and paints one agenda appointment as a rounded box on a SkiaSharp canvas. PositionBox
 * must run before Draw: it turns the appointment's start time and duration, plus the agenda's row
 * height, step and column width, into a scaled rectangle, and Draw reads that rectangle. Draw
 * picks colours from the colour mode, status, privacy and selection, and writes them into the
 * AgendaPaints it was given. It then fills and borders the box and draws flag icons leftwards from
 * the right edge. The subject goes at the left in the width the icons leave, and an overlong
 * subject is cut and may continue on a second line.
 */
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using System.Linq;
using System;

namespace LannoTix.Core.Views.Xaml.Agenda.Canvas
{
    public class AgendaSlotCanvas
    {
        private readonly AgendaInfoModel _agendaInfo;
        /// <summary>
        /// Index of the agenda column this slot sits in, used to shift X by whole column widths;
        /// separate from TimeSlot.ColumnPosition, which places the slot among its parallel
        /// neighbours.
        /// </summary>
        private readonly int _columnPosition;
        private readonly float _scalingFactor;

        /// <summary>
        /// Set on every Draw call rather than in the constructor, so the colours follow the
        /// appointment's current status and selection.
        /// </summary>
        private SlotColor _slotColor;
        private SKColor _backgroundColor;
        private SKColor _textColor;
        private SKColor _borderColor;

        /// <summary>
        /// Draw overwrites the Color of these paint objects on every call, so whoever else draws
        /// with the same instance sees the colours of the last slot drawn.
        /// </summary>
        private AgendaPaints _agendaPaints;

        /// <summary>
        /// Width, Height, X, Y, XMax and YMax stay zero until PositionBox runs.
        /// </summary>
        public float Width { get; private set; }
        public float Height { get; private set; }
        public float X { get; private set; }
        public float Y { get; private set; }
        public float XMax { get; private set; }
        public float YMax { get; private set; }

        public TimeSlotModel TimeSlot { get; }

        public AgendaSlotCanvas(TimeSlotModel timeSlot, AgendaInfoModel agendaInfo, AgendaPaints agendaPaints, int columnPosition, float scalingFactor)
        {
            _agendaPaints = agendaPaints;
            _scalingFactor = scalingFactor;
            _agendaInfo = agendaInfo;
            _columnPosition = columnPosition;
            TimeSlot = timeSlot;
        }

        public void PositionBox()
        {
            DateTime start = TimeSlot.Appointment.StartDateTime;
            DateTime end = TimeSlot.Appointment.EndDateTime;

            // Shifting by StartHour makes the time of day an offset from the top of the grid; only
            // Hour and Minute are read, so the date part is dropped. Example: StartHour 8, start
            // 09:30 gives 01:30, which is 90 minutes.
            DateTime startInRow = start.AddHours(-_agendaInfo.StartHour);
            int startMinutes = (startInRow.Hour * 60) + startInRow.Minute;
            // Minutes covered by one row when Step is rows per hour, e.g. Step 4 gives 15; integer
            // division, so a Step of 0 throws DivideByZeroException.
            int rowTimeValue = 60 / _agendaInfo.Step;

            // Multiplying before dividing limits integer truncation: 90 minutes with RowHeight 40
            // and 15 minutes per row gives 90*40/15 = 240.
            int yValue = startMinutes * _agendaInfo.RowHeight / rowTimeValue;

            // Done in double from the full duration, e.g. 45 minutes gives 45*40/15 = 120.
            double height = (end - start).TotalMinutes * _agendaInfo.RowHeight / rowTimeValue;

            // Usable column width is ColumnWidth minus 30, split equally among
            // NbOfSlotInParallel+1 slots (230 with a value of 1 gives 100 each). Below, X adds 55
            // plus whole columns, Height gets one extra unit, and every value is then multiplied
            // by _scalingFactor.
            double width = (_agendaInfo.ColumnWidth - 30d) / (TimeSlot.NbOfSlotInParallel + 1);

            // calculate width
            Width = (float)width * _scalingFactor;

            // calculate height
            Height = (float)(height + 1) * _scalingFactor;

            // calculate left
            X = (float)(width * TimeSlot.ColumnPosition + 55 + _columnPosition * _agendaInfo.ColumnWidth) * _scalingFactor;

            // calculate yValue
            Y = yValue * _scalingFactor;

            // Right and bottom edges, used by Draw for the rectangle and by DrawIcons as the
            // starting point of the icon row.
            XMax = X + Width;
            YMax = Y + Height;
        }

        public void Draw(SKCanvas canvas, SKSize radius)
        {
            var appointment = TimeSlot.Appointment;

            // Throws ArgumentOutOfRangeException for an AgendaColor value GetSlotColor does not
            // handle.
            _slotColor = GetSlotColor(appointment);

            // Selection replaces only the background; the text colour still comes from status and
            // privacy.
            var isSelected = appointment.Appointment?.IsSelected ?? false;

            _backgroundColor = isSelected ? MaterialHelper.EnumToColor(MaterialColorEnum.Indigo).ToSKColor()
                : Dictionaries.AppointmentStatusBackgroundColor(appointment.Status, _slotColor, appointment.IsPrivate).ToSKColor();
            _textColor = Dictionaries.AppointmentStatusTextColor(appointment.Status, _slotColor, appointment.IsPrivate).ToSKColor();
            _borderColor = MaterialHelper.EnumToColor(appointment.Status == AppointmentStatus.InWaitingRoow ? MaterialColorEnum.Green : MaterialColorEnum.Blue).ToSKColor();

            _agendaPaints.Fill.Color = _backgroundColor;
            _agendaPaints.Text.Color = _textColor;
            _agendaPaints.AwesomeText.Color = _textColor;
            _agendaPaints.Border.Color = _borderColor;

            var rect = new SKRect(X, Y, XMax, YMax);
            // Fill is drawn before the border so the border stays visible on top.
            canvas.DrawRoundRect(rect, radius, _agendaPaints.Fill);
            canvas.DrawRoundRect(rect, radius, _agendaPaints.Border);

            // Icons are drawn first because the width they take is subtracted from the space left
            // for the subject.
            var width = DrawIcons(canvas, appointment);

            DrawSubject(canvas, appointment, Width - width);
        }

        /// <summary>
        /// The width argument is the room left for text; the status glyph shrinks it further before
        /// the subject is measured.
        /// </summary>
        private void DrawSubject(SKCanvas canvas, TimeAppointment appointment, float width)
        {
            var text = appointment.Subject;
            // An empty subject draws nothing, not even the status glyph.
            if (string.IsNullOrEmpty(text)) return;

            var x = X + _agendaPaints.MarginLeft;
            var y = Y + _agendaPaints.MarginTop;
            var firstX = x;

            // The glyph is drawn at x and moves x right by its width; statuses not listed here get
            // no glyph.
            switch (appointment.Status)
            {
                case AppointmentStatus.InWaitingRoow:
                    width -= DrawChar(AwesomeCharV6.user_time_solid, canvas, ref x, y);
                    break;
                case AppointmentStatus.Absent:
                    width -= DrawChar(AwesomeCharV6.user_times_solid, canvas, ref x, y);
                    break;
                case AppointmentStatus.Cancelled:
                    width -= DrawChar(AwesomeCharV6.user_alt_slash_solid, canvas, ref x, y);
                    break;
                case AppointmentStatus.Present:
                    width -= DrawChar(AwesomeCharV6.user_check_solid, canvas, ref x, y);
                    break;
            }

            // Translating to (x, y), skewing, and translating back slants the text around its own
            // baseline start, with tan(-π/8) ≈ -0.41 as horizontal shear; the matching Restore is
            // at the end of this method.
            if (appointment.Status == AppointmentStatus.Cancelled || appointment.Status == AppointmentStatus.Absent)
            {
                canvas.Save();
                canvas.Translate(x, y);
                canvas.Skew((float)Math.Tan(-Math.PI / 8), 0);
                canvas.Translate(-x, -y);
            }

            var bounds = new SKRect();
            // The return value is the advance width, while bounds receives the tight box relative
            // to the baseline.
            var textLength = _agendaPaints.Text.MeasureText(text, ref bounds);
            if (textLength >= width)
            {
                // Estimate that assumes evenly wide characters, minus one for safety: width 100,
                // measured 150, 30 characters gives 100/150*30 - 1 = 19.
                int newLength = (int)(width / textLength * text.Length) - 1;
                if (newLength > 0)
                {
                    var v = text.Substring(0, newLength);
                    canvas.DrawText(v, x, y, _agendaPaints.Text);
                    _agendaPaints.Text.MeasureText(v, ref bounds);

                    // The continuation line is only drawn when the box is tall enough for two text
                    // lines.
                    if (Height >= 2 * _agendaPaints.TextSize)
                        DrawLine2(canvas, text, newLength, bounds, firstX, y);
                }
                else
                {
                    // With no room for even one character, emptying bounds makes the
                    // strike-through below zero length.
                    bounds = SKRect.Empty;
                    if (Height >= 2 * _agendaPaints.TextSize)
                        DrawLine2(canvas, text, 0, bounds, firstX, y);
                }
            }
            else
            {
                canvas.DrawText(text, x, y, _agendaPaints.Text);
            }

            if (appointment.Status == AppointmentStatus.Cancelled || appointment.Status == AppointmentStatus.Absent)
            {
                // bounds is relative to the baseline (Top is negative), so this puts the strike
                // near the vertical middle of the drawn glyphs, nudged down by two scaled units.
                var deltaY = (bounds.Top + ((bounds.Bottom - bounds.Top) / 2) + _agendaPaints.ScalingFactor * 2);
                canvas.DrawLine(x, y + deltaY, x + bounds.Right, y + deltaY, _agendaPaints.Text);
                canvas.Restore();
            }
        }

        /// <summary>
        /// Draws the rest of the subject from newLength one TextSize lower, starting at the left
        /// margin and not after the status glyph. It is cut against the full box Width, and
        /// anything beyond this second line is dropped.
        /// </summary>
        private void DrawLine2(SKCanvas canvas, string appointmentSubject, int newLength, SKRect bounds, float xText, float yText)
        {
            var newText = appointmentSubject.Substring(newLength);
            // SKRect is a struct passed by value, so this measurement does not change the caller's
            // bounds.
            var textLength = _agendaPaints.Text.MeasureText(newText, ref bounds);
            if (textLength >= Width)
            {
                newLength = (int)(Width / textLength * newText.Length) - 1;
                if (newLength <= 0) return;
                newText = newText.Substring(0, newLength);
            }

            canvas.DrawText(newText, xText, yText + _agendaPaints.TextSize, _agendaPaints.Text);
        }

        /// <summary>
        /// Draws flag icons right to left from XMax minus the right margin and returns the total
        /// width they took. Once that total reaches Width minus 12 scaled units, the remaining,
        /// lower-priority icons are skipped.
        /// </summary>
        private float DrawIcons(SKCanvas canvas, TimeAppointment timeAppointment)
        {
            var y = Y + _agendaPaints.MarginTop;
            var x = XMax - _agendaPaints.MarginRight;
            var width = Width - _agendaPaints.ScalingFactor * 12;
            var result = 0f;

            // Without linked appointment info no flag bits are set, so the "1" marker depends only
            // on Count and no bell is drawn.
            var appointmentInfo = timeAppointment.Appointment?.AppointmentInfo ?? AppointmentInfo.None;
            if (timeAppointment.BillReminder)
            {
                result += DrawChar(AwesomeCharV6.file_invoice_dollar_solid, canvas, ref x, y, true);
            }
            if (result >= width) return result;

            if (!string.IsNullOrEmpty(timeAppointment.Description))
            {
                result += DrawChar(AwesomeCharV6.pencil_alt_solid, canvas, ref x, y, true);
            }
            if (result >= width) return result;

            if (timeAppointment.IsBlocked)
            {
                result += DrawChar(AwesomeCharV6.lock_solid, canvas, ref x, y, true);
            }
            if (result >= width) return result;

            if (timeAppointment.IsAtHome)
            {
                result += DrawChar(AwesomeCharV6.home_solid, canvas, ref x, y, true);
            }
            if (result >= width) return result;

            if (timeAppointment.Motives?.Any() == true)
            {
                result += DrawChar(AwesomeCharV6.notes_medical_solid, canvas, ref x, y, true);
            }
            if (result >= width) return result;

            if (timeAppointment.Assets?.Any() == true)
            {
                result += DrawChar(AwesomeCharV6.allergies_solid, canvas, ref x, y, true);
            }
            if (result > width) return result;

            // Drawn with the text paint instead of the icon font, since it is a plain digit.
            if (timeAppointment.Count == 1 || (appointmentInfo & AppointmentInfo.First) != 0)
            {
                result += DrawChar("1", canvas, ref x, y, _agendaPaints.Text, true);
            }
            if (result >= width) return result;

            if (timeAppointment.IsFromOnline)
            {
                result += DrawChar(AwesomeCharV6.globe_europe_solid, canvas, ref x, y, true);
            }
            if (result >= width) return result;

            // The two bell glyphs are mutually exclusive; the Last flags take precedence over
            // InLastWeek and Over.
            if ((appointmentInfo & AppointmentInfo.Last) != 0 || (appointmentInfo & AppointmentInfo.LastInPrescription) != 0)
            {
                result += DrawChar(AwesomeCharV6.bell_solid, canvas, ref x, y, true);
            }
            else if ((appointmentInfo & AppointmentInfo.InLastWeek) != 0 || (appointmentInfo & AppointmentInfo.Over) != 0)
            {
                result += DrawChar(AwesomeCharV6.bell_slash_solid, canvas, ref x, y, true);
            }

            return result;
        }

        private float DrawChar(AwesomeCharV6 awesomeCharV6, SKCanvas canvas, ref float x, float y, bool reverse = false)
        {
            var c = AwesomeV6.Icons[awesomeCharV6].ToString();
            return DrawChar(c, canvas, ref x, y, _agendaPaints.AwesomeText, reverse);
        }

        /// <summary>
        /// Draws at x and moves x by the glyph's bounds width plus 5 scaled units, leftwards when
        /// reverse; with bounds width 12 and scale 2 the step is 22, which is also returned.
        /// </summary>
        private float DrawChar(string c, SKCanvas canvas, ref float x, float y, SKPaint paints, bool reverse)
        {
            var bounds = new SKRect();
            paints.MeasureText(c, ref bounds);
            canvas.DrawText(c, x, y, paints);

            var deltaX = bounds.Width + 5 * _scalingFactor;
            x = reverse ? x - deltaX : x + deltaX;

            return deltaX;
        }

        /// <summary>
        /// Status mode always yields blue. Asset picks the asset with the lowest DisplayPriority,
        /// AssetDesc the highest, and Motive the first motive. Blue is kept when none exists, and
        /// an unlisted mode throws.
        /// </summary>
        private SlotColor GetSlotColor(TimeAppointment appointment)
        {
            SlotColor color = SlotColor.Blue;
            switch (_agendaInfo.AgendaColor)
            {
                case AgendaColor.Status:
                    color = SlotColor.Blue;
                    break;
                case AgendaColor.Asset:
                    var asset = appointment.Assets?.OrderBy(x => x.DisplayPriority).FirstOrDefault();
                    if (asset != null)
                        color = asset.Color;
                    break;
                case AgendaColor.AssetDesc:
                    var assetDesc = appointment.Assets?.OrderByDescending(x => x.DisplayPriority).FirstOrDefault();
                    if (assetDesc != null)
                        color = assetDesc.Color;
                    break;
                case AgendaColor.Motive:
                    var motive = appointment.Motives?.FirstOrDefault();
                    if (motive != null)
                        color = motive.Color;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return color;
        }
    }
}
