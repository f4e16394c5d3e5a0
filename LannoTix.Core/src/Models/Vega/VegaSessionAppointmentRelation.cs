/*
 * Links an appointment IdRdv to a session NumSeance, optionally carrying the VegaSession itself.
 */
namespace LannoTix.Core.Models.Vega;

/// <summary>
/// Table baterdvseance
/// </summary>
public class VegaSessionAppointmentRelation
{
    public string IdRdv { get; set; }
    public string NumSeance { get; set; }

    public VegaSession VegaSession { get; set; }
}
