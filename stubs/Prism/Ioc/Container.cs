// Small stand-in replacement of the Prism library, written for this project.
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Resolves instances from the application's container.
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);
    }

    /// <summary>
    /// Registers types with the application's container; a later registration of the same type
    /// (and name) replaces the earlier one.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        /// <summary>
        /// Registers a singleton built by <paramref name="factoryMethod"/> on first resolve.
        /// </summary>
        IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod);

        IContainerRegistry RegisterInstance(Type type, object instance);

        bool IsRegistered(Type type);

        bool IsRegistered(Type type, string name);
    }

    /// <summary>
    /// A container that both registers and resolves.
    /// </summary>
    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry, string name)
            where TTo : TFrom
        {
            return containerRegistry.Register(typeof(TFrom), typeof(TTo), name);
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry)
            where TTo : TFrom
        {
            return containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry containerRegistry, Func<IContainerProvider, object> factoryMethod)
        {
            return containerRegistry.RegisterSingleton(typeof(T), factoryMethod);
        }
    }

    /// <summary>
    /// The process-wide container, for code that is not built by the container itself.
    /// </summary>
    public static class ContainerLocator
    {
        private static Lazy<IContainerExtension> lazyContainer;

        /// <summary>
        /// The container set by <see cref="SetContainerExtension"/>, created on first access; null when none is set.
        /// </summary>
        public static IContainerExtension Container => lazyContainer?.Value;

        /// <summary>
        /// Sets the factory of the process-wide container, replacing any earlier one.
        /// </summary>
        public static void SetContainerExtension(Func<IContainerExtension> factory)
        {
            lazyContainer = new Lazy<IContainerExtension>(factory);
        }
    }
}
