/*
 * Runs an action on each item of a sequence in enumeration order; an exception from the action
 * stops the loop.
 */
namespace Dorroro.Common.Extensions
{
    using System;
    using System.Collections.Generic;

    public static class GenericExtensions
    {
        public static void DoToEach<T>(this IEnumerable<T> objects, Action<T> action)
        {
            foreach(var obj in objects)
            {
                action(obj);
            }
        }

    }
}
