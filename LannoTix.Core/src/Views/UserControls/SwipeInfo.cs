/*
 * Pairs a horizontal position with a gesture status, both settable after construction.
 */
namespace LannoTix.Core.Views.UserControls;

public class SwipeInfo
{
    public SwipeInfo(float x, GestureStatus @event)
    {
        X = x;
        Event = @event;
    }

    public float X { get; set; }

    public GestureStatus Event { get; set; }
}
