using System;
using System.Collections.Generic;
using System.Linq;
using Velteza.Services.Interfaces;

namespace Velteza.Common.Cache
{
    /// <summary>
    /// Keeps objects of registered types in memory, thread-safe.
    /// </summary>
    public class CachingManager : ICachingManager
    {
        /// <summary>
        /// Keyed by the type argument, not the runtime type: an item added with
        /// Add&lt;Base&gt;(derived) is seen only by Get&lt;Base&gt;.
        /// </summary>
        private readonly Dictionary<Type, List<ICachable>> items = new Dictionary<Type, List<ICachable>>();
        private readonly object itemsLock = new object();

        /// <inheritdoc />
        public void RegisterType<T>() where T : ICachable
        {
            lock (itemsLock)
            {
                if (!items.ContainsKey(typeof(T)))
                    items[typeof(T)] = new List<ICachable>();
            }
        }

        /// <inheritdoc />
        public void Add<T>(T item) where T : ICachable
        {
            if (item == null)
                return;

            lock (itemsLock)
            {
                List<ICachable> list;
                // Items of a type that was never registered are dropped without error.
                if (items.TryGetValue(typeof(T), out list))
                    list.Add(item);
            }
        }

        /// <inheritdoc />
        public IEnumerable<T> Get<T>() where T : ICachable
        {
            lock (itemsLock)
            {
                List<ICachable> list;
                // Returns a copy, so callers can enumerate it after the lock is released.
                return items.TryGetValue(typeof(T), out list) ? list.OfType<T>().ToList() : new List<T>();
            }
        }
    }
}
