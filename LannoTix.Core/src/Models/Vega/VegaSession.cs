/*
 * Holds one session row and turns it into a SessionPrice. It copies treatment code, coefficient,
 * night and weekend flags, date and RefPs, derives a travel type from Comment and scales Extra by
 * 100.
 */
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Bridge;
using LannoTix.Core.Models.Db;
using Version = LannoTix.Core.Models.Version;

namespace LannoTix.Core.Models.Vega;

/// <summary>
/// Table batseance
/// </summary>
public class VegaSession
{
    public string NumSeance2 { get; set; }
    public string RefPs { get; set; }
    public string RefBenef { get; set; }
    public string NumOrdo { get; set; }
    public int? NumFse { get; set; }
    public int State { get; set; }
    public int IsAtHome { get; set; }
    public string TreatmentCode { get; set; }
    public double TreatmentCoefficient { get; set; }
    public bool IsWeekend { get; set; }
    public bool IsAtNight { get; set; }
    public int Extra { get; set; }
    public string Comment { get; set; }
    public DateTime Date { get; set; }
    public int IdRdv { get; set; }

    public SessionPrice ToSessionPrice()
    {
        // Only the second non-empty part of Comment split on '=' is examined. A part starting with
        // "D" gives "D", and one starting with "IF" gives its first three characters, e.g.
        // "x=IFD2" gives "IFD". Anything else, or a Comment with a single part such as "=IFA",
        // leaves null.
        string travelType = null;
        if (!string.IsNullOrWhiteSpace(Comment))
        {
            var words = Comment.Split('=',StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 1)
            {
                if (words[1].StartsWith("D"))
                    travelType = "D";
                else if (words[1].StartsWith("IF"))
                    travelType = words[1].Substring(0, Math.Min(3, words[1].Length));
            }
        }
        // Extra is divided by 100 as a double, so 250 becomes 2.5.
        return new SessionPrice
        {
            Type = TreatmentCode, 
            Coefficient = TreatmentCoefficient, 
            TravelType = travelType,
            IsAtNight = IsAtNight,
            IsWeekend = IsWeekend,
            Date = Date,
            ExtraPrice = Extra/100d,
            RefPs = RefPs
        };
    }
}
