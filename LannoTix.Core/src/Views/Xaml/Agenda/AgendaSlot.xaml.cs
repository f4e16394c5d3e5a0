/*
 * Draws one appointment as a bordered box placed inside an agenda grid column. Position stores the
 * slot, the agenda settings and the column, then SetSlotModel sizes and offsets the box from the
 * appointment times and styles the subject by status. SetColors then picks the colour source and
 * refreshes the background, the text colour and the icon and marker labels. UpdateWidth can be
 * called again on its own to split a resized column among parallel slots. A tap plays an animation
 * and then raises Clicked with the appointment.
 */
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using AwesomeIcons = Mobile.Core.Views.AwesomeV6.AwesomeV6;

namespace LannoTix.Core.Views.Xaml.Agenda
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaSlot : Border
    {
        private TimeSlotModel _slotModel;
        private AgendaInfoModel _agendaInfo;
        private int _columnPosition;
        private AwesomeLabelV6 _icons;
        private Label _label;

        public event EventHandler<TimeAppointment> Clicked;

        public AgendaSlot()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before SetColors or UpdateWidth, because both read _slotModel and _agendaInfo,
        /// which stay null until this call.
        /// </summary>
        public void Position(TimeSlotModel slotModel, AgendaInfoModel agendaInfo, int columnPosition)
        {
            _agendaInfo = agendaInfo;
            _columnPosition = columnPosition;
            _slotModel = slotModel;
            SetSlotModel();
        }

        private void SetSlotModel()
        {
            PositionBox();
            var appointment = _slotModel.Appointment;
            // ToBeConfirmed appointments get a darker grey border, and every other status gets a
            // near-white one.
            Stroke = MaterialHelper.EnumToColor(appointment.Status == AppointmentStatus.ToBeConfirmed
                ? MaterialColorEnum.Grey400
                : MaterialColorEnum.Grey50);
            SubjectLabel.Text = appointment.Subject;
            // Both branches set decoration and font attributes, so a slot that is positioned again
            // after its status changes does not keep the strikethrough.
            if (appointment.Status == AppointmentStatus.Cancelled)
            {
                SubjectLabel.TextDecorations = TextDecorations.Strikethrough;
                SubjectLabel.FontAttributes = FontAttributes.Italic;
            }
            else
            {
                SubjectLabel.TextDecorations = TextDecorations.None;
                SubjectLabel.FontAttributes = FontAttributes.None;
            }
            SetColors(_agendaInfo.AgendaColor);
        }

        public void SetColors(AgendaColor agendaColor)
        {
            // Stores the mode on the agenda info, so a later SetSlotModel call reapplies the same
            // colour source.
            _agendaInfo.AgendaColor = agendaColor;
            var appointment = _slotModel.Appointment;
            // Blue is the fallback when the chosen source has nothing to offer, for example Asset
            // mode with null or empty Assets.
            var slotColor = SlotColor.Blue;
            switch (agendaColor)
            {
                case AgendaColor.Status:
                    slotColor = SlotColor.Blue;
                    break;
                case AgendaColor.Asset:
                    // Asset mode takes the colour of the asset with the lowest DisplayPriority,
                    // and AssetDesc mode takes the one with the highest.
                    var firstAsset = appointment.Assets?.OrderBy(x => x.DisplayPriority).FirstOrDefault();
                    if (firstAsset != null)
                        slotColor = firstAsset.Color;
                    break;
                case AgendaColor.AssetDesc:
                    var lastAsset = appointment.Assets?.OrderByDescending(x => x.DisplayPriority).FirstOrDefault();
                    if (lastAsset != null)
                        slotColor = lastAsset.Color;
                    break;
                case AgendaColor.Motive:
                    var motive = appointment.Motives?.FirstOrDefault();
                    if (motive != null)
                        slotColor = motive.Color;
                    break;
                default:
                    // Any enum value not handled above throws instead of leaving a default colour.
                    throw new ArgumentOutOfRangeException();
            }
            BackgroundColor = Dictionaries.AppointmentStatusBackgroundColor(appointment.Status, slotColor, appointment.IsPrivate);
            Color textColor = Dictionaries.AppointmentStatusTextColor(appointment.Status, slotColor, appointment.IsPrivate);
            SubjectLabel.TextColor = textColor;
            AddIcons(appointment, textColor);
        }

        private void AddIcons(TimeAppointment appointment, Color textColor)
        {
            // Each flag appends a glyph and a space, and the trailing space is trimmed when the
            // text is assigned.
            string icons = string.Empty;
            string markers = string.Empty;
            if (appointment.BillReminder)
                icons += AwesomeIcons.Icons[AwesomeCharV6.FileInvoiceDollar] + " ";
            if (!string.IsNullOrEmpty(appointment.Description))
                icons += AwesomeIcons.Icons[AwesomeCharV6.NoteSticky] + " ";
            if (appointment.IsBlocked)
                icons += AwesomeIcons.Icons[AwesomeCharV6.Lock] + " ";
            if (appointment.IsAtHome)
                icons += AwesomeIcons.Icons[AwesomeCharV6.HouseUser] + " ";
            if (appointment.Motives?.Any() ?? false)
                icons += AwesomeIcons.Icons[AwesomeCharV6.Tag] + " ";
            if (appointment.Assets?.Any() ?? false)
                icons += AwesomeIcons.Icons[AwesomeCharV6.Box] + " ";

            // The "1" marker appears only when Count is exactly 1.
            if (appointment.Count == 1)
                markers += "1 ";
            if (appointment.IsFromOnline)
                markers += "@ ";

            if (!string.IsNullOrEmpty(icons))
            {
                // The label is created and added to grid column 1 only on first use. Later calls
                // update or hide it, so repeated SetColors calls never add duplicates to
                // ContentGrid.
                if (_icons == null)
                {
                    _icons = new AwesomeLabelV6
                    {
                        Text = icons.Trim(),
                        TextColor = textColor,
                        Margin = new Thickness(0, 4, 0, 0)
                    };
                    Grid.SetColumn(_icons, 1);
                    ContentGrid.Add(_icons);
                }
                else
                {
                    _icons.IsVisible = true;
                    _icons.Text = icons.Trim();
                    _icons.TextColor = textColor;
                }
            }
            else if (_icons != null)
            {
                _icons.IsVisible = false;
            }

            if (!string.IsNullOrEmpty(markers))
            {
                if (_label == null)
                {
                    _label = new Label
                    {
                        Text = markers.Trim(),
                        TextColor = textColor,
                        Margin = new Thickness(0, 0, 2, 0)
                    };
                    Grid.SetColumn(_label, 2);
                    ContentGrid.Add(_label);
                    // These returns only skip the hiding step below, which applies when there are
                    // no markers.
                    return;
                }
                _label.IsVisible = true;
                _label.Text = markers.Trim();
                _label.TextColor = textColor;
                return;
            }

            if (_label != null)
                _label.IsVisible = false;
        }

        private void PositionBox()
        {
            DateTime start = _slotModel.Appointment.StartDateTime;
            DateTime end = _slotModel.Appointment.EndDateTime;
            // Shifting by the agenda start hour turns hour and minute into an offset from the top.
            // Start 9:30 with StartHour 8 gives 1:30, which is 90 minutes. Only the hour and
            // minute are read, so the offset wraps within one day.
            DateTime fromAgendaStart = start.AddHours(-_agendaInfo.StartHour);
            int minutesFromStart = fromAgendaStart.Hour * 60 + fromAgendaStart.Minute;
            int minutesPerRow = 60 / _agendaInfo.Step;
            // Uses integer arithmetic and adds one unit per row. With Step 4 (15 minutes per row),
            // RowHeight 20 and 90 minutes: 90*21/15 = 126. Step must divide 60 and be non-zero.
            int top = minutesFromStart * (_agendaInfo.RowHeight + 1) / minutesPerRow;
            // A 45-minute appointment with the same settings gives 45*20/15 = 60, so the height
            // request becomes 61.
            double height = (end - start).TotalMinutes * _agendaInfo.RowHeight / minutesPerRow;
            UpdateWidth(_agendaInfo.ColumnWidth);
            HeightRequest = height + 1;
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
            TranslationY = top;
            Grid.SetColumn(this, _columnPosition + 1);
            // The box spans every visible row, (EndHour-StartHour)*Step rows, so TranslationY
            // places it inside that span.
            Grid.SetRowSpan(this, (_agendaInfo.EndHour - _agendaInfo.StartHour) * _agendaInfo.Step);
        }

        public void UpdateWidth(double columnWidth)
        {
            // Thirty units are reserved, and the rest is split among the parallel slots. With
            // column 230 and NbOfSlotInParallel 1, each slot is 100 wide, and ColumnPosition 1
            // shifts it right by 100.
            double width = (columnWidth - 30) / (_slotModel.NbOfSlotInParallel + 1);
            WidthRequest = width;
            TranslationX = width * _slotModel.ColumnPosition;
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The animation finishes before Clicked fires, and subscribers receive the tapped view
            // as sender.
            await AnimationHelper.TapButtonAnimation(sender);
            Clicked?.Invoke(sender, _slotModel.Appointment);
        }
    }
}
