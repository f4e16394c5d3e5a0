/*
 * Touch phases valued Entered 0, Pressed, Moved, Released, Exited, Cancelled 5.
 */
namespace LannoTix.Core.Views.Effects;

public enum TouchActionType
{
    Entered,
    Pressed,
    Moved,
    Released,
    Exited,
    Cancelled
}
