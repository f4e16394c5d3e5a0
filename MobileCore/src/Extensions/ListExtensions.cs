using System.Collections.Generic;
using System.Linq;

namespace Mobile.Core.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Mêmes éléments dans n'importe quel ordre (les doublons ne comptent pas).
        /// </summary>
        public static bool HasSameElements<T>(this IEnumerable<T> a, IEnumerable<T> b)
        {
            return new HashSet<T>(a).SetEquals(b);
        }
    }
}
