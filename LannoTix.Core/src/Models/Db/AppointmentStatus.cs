namespace LannoTix.Core.Models.Db;

/// <summary>
/// Numbered 0 to 8 by position, and Available is 0, the default for an unset status. Inserting a
/// member renumbers every status after it.
/// </summary>
public enum AppointmentStatus
{
    Available,       // Available - theorically not existing on online calendar
    ToBeConfirmed,   // Waiting for confirmation from the doctor
    Confirmed,       // Confirmed appointment for both the doctor and the patient
    NotConfirmed,    // To be reschedule by the doctor
    ToBeCancelled,   // Rescheduled by the doctor. A 'Want to call back' will need to be added
    Cancelled,       // Patient cancelled his appointment
    InWaitingRoow,   // Patient wait in waiting room
    Present,         // Patient arrived to the consultation
    Absent,          // Patient did not arrived (no show)
}
