/*
 * Mutable grid position of an agenda cell; note the constructor takes row before column, and Hour
 * and Minute stay 0 until set.
 */
namespace LannoTix.Core.Models.Agenda
{
    public class AgendaSlotInfo
    {
        public AgendaSlotInfo(int row, int column)
        {
            Column = column;
            Row = row;
        }

        public int Column { get; set; }

        public int Row { get; set; }

        public int Hour { get; set; }

        public int Minute { get; set; }
    }
}
