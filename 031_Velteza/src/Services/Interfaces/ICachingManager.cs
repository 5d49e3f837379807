using System.Collections.Generic;

namespace Velteza.Services.Interfaces
{
    /// <summary>
    /// An object that a <see cref="ICachingManager"/> may keep.
    /// </summary>
    public interface ICachable
    {
    }

    /// <summary>
    /// Keeps objects by type for reuse.
    /// </summary>
    public interface ICachingManager
    {
        /// <summary>
        /// Makes the cache keep objects of type <typeparamref name="T"/>.
        /// </summary>
        void RegisterType<T>() where T : ICachable;

        /// <summary>
        /// Adds <paramref name="item"/>; objects of a type that was not registered are not kept.
        /// </summary>
        void Add<T>(T item) where T : ICachable;

        /// <summary>
        /// The kept objects of type <typeparamref name="T"/>.
        /// </summary>
        IEnumerable<T> Get<T>() where T : ICachable;
    }
}
