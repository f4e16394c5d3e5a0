/*
 * Row height settings; value 1 is unused, so Small is 2, not 1, and Normal is 0.
 */
namespace LannoTix.Core.Models.Db
{
    public enum LineHeight
    {
        Normal  = 0,
        Small   = 2,
        Bigger  = 3,
        Biggest = 4,
    }
}
