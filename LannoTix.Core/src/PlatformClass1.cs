/*
 * Declares an empty public class with no members or behavior.
 */
namespace LannoTix.Core
{
    public class PlatformClass1
    {
    }
}
