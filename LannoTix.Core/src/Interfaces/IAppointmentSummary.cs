/*
 * Mutable minimal appointment view: integer id, start time and physician identifier string.
 */
namespace LannoTix.Core.Interfaces;

public interface IAppointmentSummary
{
    int Id { get; set; }
    DateTime StartDateTime { get; set; }
    string PhysicianId { get; set; }
}
