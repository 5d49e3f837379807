using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velteza.UI.Common.Utils.Extensions
{
    /// <summary>
    /// Conversions of sequences for bindings.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A new observable collection with the items of <paramref name="items"/>; empty for null.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return items == null ? new ObservableCollection<T>() : new ObservableCollection<T>(items);
        }
    }
}
