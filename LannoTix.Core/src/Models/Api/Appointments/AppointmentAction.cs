/*
 * Actions on an appointment, numbered implicitly from 0 for AddPatient to 7 for Reset.
 */
namespace LannoTix.Core.Models.Api.Appointments
{
    public enum AppointmentAction
    {
        AddPatient,
        DeleteSlot,
        Move,
        Update,
        Cancel,
        Unconfirm,
        Confirm,
        Reset
    }
}
