// Small stand-in replacement of the Unity container, written for this project.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// A dependency injection container: registrations are keyed by the requested type and an optional name.
    /// </summary>
    public interface IUnityContainer
    {
        /// <summary>
        /// All registrations, the container's own included.
        /// </summary>
        IEnumerable<ContainerRegistration> Registrations { get; }

        /// <summary>
        /// Maps <paramref name="from"/> (and <paramref name="name"/>) to <paramref name="to"/>; a later
        /// registration under the same key replaces the earlier one.
        /// </summary>
        IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager);

        IUnityContainer RegisterInstance(Type type, string name, object instance, LifetimeManager lifetimeManager);

        /// <summary>
        /// Registers a factory that builds the instance when it is resolved.
        /// </summary>
        IUnityContainer RegisterFactory(Type type, string name, Func<IUnityContainer, object> factory, LifetimeManager lifetimeManager);

        bool IsRegistered(Type type, string name);

        /// <summary>
        /// Returns the registered instance or builds one; an unregistered concrete class is built too.
        /// Any failure is reported as <see cref="ResolutionFailedException"/>.
        /// </summary>
        object Resolve(Type type, string name);
    }

    /// <summary>
    /// One registration of a container.
    /// </summary>
    public class ContainerRegistration
    {
        internal ContainerRegistration(Type registeredType, Type mappedToType, string name, LifetimeManager lifetimeManager, Func<IUnityContainer, object> factory)
        {
            RegisteredType = registeredType;
            MappedToType = mappedToType;
            Name = name;
            LifetimeManager = lifetimeManager;
            Factory = factory;
        }

        public Type RegisteredType { get; }

        public Type MappedToType { get; }

        public string Name { get; }

        public LifetimeManager LifetimeManager { get; }

        internal Func<IUnityContainer, object> Factory { get; }
    }
}
