/*
 * Holds one calendar cell's button, its optional badge and today-circle views, and the date the
 * cell shows, and restyles the button whenever that date changes. SetBadge has to run before
 * SetStatisitic, because SetStatisitic writes through the badge and label that SetBadge stores.
 * The second Update overload reuses the first with the current-date style turned off, then
 * replaces the background unless the day is a holiday and hides the badge and today circle.
 */
using LannoTix.Core.Views.UserControls;

using Microsoft.Maui.Controls.Shapes;
using Mobile.Core.Views.I18N;
using Microsoft.Maui.Graphics.Converters;

namespace LannoTix.Core.Views.Xaml.Agenda
{
    public class CalendarItem
    {
        public Button Button { get; set; }

        public View TodayCircle { get; set; }

        public View StatBadge { get; private set; }   

        public int Stat{ get; private set; }
        public int Day { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }

        private Label _statLabel;

        public void SetBadge(Label label, Border badgeBorder)
        {
            _statLabel = label;
            StatBadge = badgeBorder;
        }

        /// <summary>
        /// Needs SetBadge first; without it StatBadge and _statLabel are null.
        /// </summary>
        public void SetStatisitic(int val, Color color)
        {
            Stat = val;
            StatBadge.BackgroundColor = color;
            _statLabel.Text = val.ToString();
        }
        /// <summary>
        /// The current date wins over a holiday: if both flags are true, the button gets the
        /// primary theme colour with white text.
        /// </summary>
        public void Update(int day, int month, int year, bool isCurrentDate, bool isHoliday)
        {
            Button.Text = day.ToString();
            Day = day;
            Month = month;
            Year = year;

            if (isCurrentDate)
            {
                Button.BackgroundColor = Theme.Primary;
                Button.TextColor = Colors.White;
            }
            else if (isHoliday)
            {
                Button.BackgroundColor = Theme.HolidayColor;
                Button.TextColor = Colors.Black;
            }
            else
            {
                Button.BackgroundColor = Colors.White;
                Button.TextColor = Colors.Black;
            }
        }

        /// <summary>
        /// Passing false means this overload never shows the current-date style; e.g. a holiday
        /// keeps HolidayColor, any other day gets boxViewBackgroundColor.
        /// </summary>
        public void Update(int day, int month, int year, Color boxViewBackgroundColor, bool isHoliday)
        {
            Update(day, month, year,false,isHoliday);
            if(!isHoliday)
                 Button.BackgroundColor = boxViewBackgroundColor;
            // These null checks let this run before SetBadge or when TodayCircle was never
            // assigned.
            if (StatBadge != null)
            {
                StatBadge.IsVisible = false;
            }
            if (TodayCircle != null)
            {

                TodayCircle.IsVisible = false;
            }
        }
    }
}
