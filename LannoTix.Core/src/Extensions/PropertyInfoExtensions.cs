/*
 * Treats a property as a list when its type implements IEnumerable, excluding string; arrays and
 * dictionaries also count as lists.
 */
using System.Collections;
using System.Reflection;

namespace LannoTix.Core.Extensions
{
    internal static class PropertyInfoExtensions
    {
        public static bool IsList(this PropertyInfo prop)
        {
            return typeof(IEnumerable).IsAssignableFrom(prop.PropertyType)
                   && prop.PropertyType != typeof(string);
        }
    }
}
