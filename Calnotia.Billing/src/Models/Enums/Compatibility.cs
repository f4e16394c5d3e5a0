/*
 * Enumerates compatibility values; Undefined comes first, so it is the default value 0.
 */
namespace Calnotia.Billing.Models.Enums
{
    public enum Compatibility
    {
        Undefined,
        So,
        No,
        Yes,
        NoBut,
        YesStar,
        NoStarStar
    }
}
