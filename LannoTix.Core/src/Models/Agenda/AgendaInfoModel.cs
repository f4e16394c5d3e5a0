/*
 * Copies the agenda hour range, step, row height and color from UserSettings once, at
 * construction, so later changes to the settings don't reach this instance. ColumnWidth is not set
 * here and stays 0 until assigned.
 */
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.Models.Agenda
{
    public class AgendaInfoModel
    {
        public const int FirstColWidth = 55;

        public AgendaInfoModel(UserSettings userSettings)
        {
            Step = userSettings.AgendaStep;
            StartHour = userSettings.AgendaStartHour;
            EndHour = userSettings.AgendaEndHour;
            RowHeight = userSettings.AgendaLineHeight;
            AgendaColor = userSettings.AgendaColor;
        }

        public int StartHour { get; set; }

        public int EndHour { get; set; }

        public int Step { get; set; }

        public int RowHeight { get; set; }

        public double ColumnWidth { get; set; }

        public AgendaColor AgendaColor { get; set; }
    }
}
