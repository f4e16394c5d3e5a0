/*
 * Result of an appointment check, pairing a CheckError reason with a text message, both settable.
 */
namespace LannoTix.Core.Models.Dto;

public interface ICheckAppointment
{
    public string Message { get; set; }
    public CheckError Reason { get; set; }
}
