/*
 * Appointment check outcomes; Ok is value 5, so the zero default is HasEmptySlotWithAsset rather
 * than Ok.
 */
namespace LannoTix.Core.Models.Dto;

public enum CheckError
{
    HasEmptySlotWithAsset,
    HasAppointment,
    HasAppointmentToBeConfirmed,
    HasPrivate,
    HasPrivateToBeConfirmed,
    Ok,
    Duplicate,
    NoSlotAvailable,
    Holiday
}
