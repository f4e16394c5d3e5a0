/*
 * Quick actions on an appointment, numbered implicitly from Delete as 0 to Free as 16, so
 * reordering shifts later values.
 */
namespace LannoTix.Core.Models.Db;

public enum AppointmentShortAction
{
    Delete,
    Confirm,
    Refuse,
    Cancel,
    Reset,
    Waiting,
    Absent,
    Present,
    HideInAgenda,
    Notify,
    Block,
    Unblock,
    AtHome,
    AtOffice,
    ToBill,
    RemoveToBill,
    Free,
}
