/*
 * Runs an action on each item of a sequence in order, enumerating it at once; an exception thrown
 * by the action stops the loop.
 */
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Extensions
{
    internal static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
