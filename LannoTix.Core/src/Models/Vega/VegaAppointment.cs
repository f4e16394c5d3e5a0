/*
 * Holds one appointment record: string references IdRdv, RefPs, RefBenef and NumOrdo beside an
 * integer AppointmentId, a Date with separate Start and End TimeSpans, a recurrence end, a
 * subject, a whole-day flag and an integer status.
 */
namespace LannoTix.Core.Models.Vega;

/// <summary>
/// Rdv déjà posés dans VEGA.
/// </summary>
public class VegaAppointment
{
    public int AppointmentId { get; set; }
    public string PhysicianId { get; set; }
    public string IdRdv { get; set; }
    public string RefPs { get; set; }
    public string RefBenef { get; set; }
    public string NumOrdo { get; set; }
    public DateTime Date { get; set; }
    public TimeSpan Start { get; set; }
    public TimeSpan End { get; set; }
    public DateTime RecurrenceEnd { get; set; }
    public string Subject { get; set; }
    public bool IsWholeDay { get; set; }
    public int Status { get; set; }
}
