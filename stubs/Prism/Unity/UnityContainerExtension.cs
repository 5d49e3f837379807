// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Prism.Ioc;

namespace Prism.Unity
{
    /// <summary>
    /// Prism's container interfaces over a Unity container. The extension registers itself in that
    /// container as <see cref="IContainerExtension"/>, <see cref="IContainerProvider"/> and
    /// <see cref="IContainerRegistry"/>, so classes built by the container can take them.
    /// </summary>
    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container ?? throw new ArgumentNullException(nameof(container));
            foreach (var type in new[] { typeof(IContainerExtension), typeof(IContainerProvider), typeof(IContainerRegistry) })
            {
                Instance.RegisterInstance(type, null, this, new ContainerControlledLifetimeManager());
            }
        }

        public IUnityContainer Instance { get; }

        public IContainerRegistry Register(Type from, Type to)
        {
            return Register(from, to, null);
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name, new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterType(from, to, null, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            Instance.RegisterFactory(type, null, c => factoryMethod(this), new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, null, instance, new ContainerControlledLifetimeManager());
            return this;
        }

        public bool IsRegistered(Type type)
        {
            return Instance.IsRegistered(type, null);
        }

        public bool IsRegistered(Type type, string name)
        {
            return Instance.IsRegistered(type, name);
        }

        public object Resolve(Type type)
        {
            return Instance.Resolve(type, null);
        }

        public object Resolve(Type type, string name)
        {
            return Instance.Resolve(type, name);
        }

        /// <summary>
        /// The class registered for <paramref name="type"/> under <paramref name="name"/>, or null.
        /// </summary>
        internal Type GetRegisteredType(Type type, string name)
        {
            return Instance.Registrations.FirstOrDefault(r => r.RegisteredType == type && r.Name == name)?.MappedToType;
        }
    }
}
