/*
 * Actions for a new agenda slot, implicitly valued 0 for NewSlot to 2 for AddPrivate.
 */
namespace LannoTix.Core.Models.Api.Agenda
{
    public enum NewSlotAction
    {
        NewSlot,
        AddPatient,
        AddPrivate
    }
}
