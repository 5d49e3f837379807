using System;
using System.Collections.Generic;
using System.Linq;

namespace Velteza.Utilities.Extensions
{
    /// <summary>
    /// Helpers on lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Adds all <paramref name="items"/> to <paramref name="list"/> (any <see cref="IList{T}"/>, not only <see cref="List{T}"/>).
        /// </summary>
        public static void AddRangeToList<T>(this IList<T> list, IEnumerable<T> items)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            if (items == null)
                return;

            if (list is List<T> concrete)
            {
                concrete.AddRange(items);
                return;
            }

            foreach (var item in items.ToList())
                list.Add(item);
        }
    }
}
