/*
 * Slot colours numbered implicitly from Purple 0 to Blue 10; value 11 is skipped, so
 * GreenChartreuse is 12 and Beige 27.
 */
namespace LannoTix.Core.Models.Enums;

public enum SlotColor
{
    Purple,
    Green,
    Yellow,
    Red,
    Orange,
    PinkFuchsia,
    GreenApple,
    Cyan,
    Grey,
    BlueEmerald,
    Blue,
    GreenChartreuse = 12,
    GreenLime,
    BlueSea,
    BlueSky,
    BlueDuck,
    OrangeSaffron,
    GreenAlmond,
    RedBordeaux,
    OrangeGrapeFruit,
    YellowChrome,
    Pink,
    PinkCandy,
    WhiteCream,
    Magenta,
    Bronze,
    Beige
}
