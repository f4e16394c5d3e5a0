/*
 * Holds a day's statistic with its date and processed flag; ToString prints day then stat, e.g. "5
 * 12".
 */
namespace LannoTix.Core.Models.Ui;
public class DayStatistic 
{
    public int Stat { get; set; }
    public int Day { get; set; }
    public DateTime Date { get; set; }
    public bool IsProcessed { get; set; }

    public override string ToString()
    {
        return string.Format("{0} {1}", Day, Stat);
    }
}
