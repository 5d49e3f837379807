// Small stand-in replacement of the Unity container, written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Builds objects by constructor injection: of the public constructors the one with the most
    /// parameters that the container can supply is used.
    /// </summary>
    public class UnityContainer : IUnityContainer
    {
        private readonly Dictionary<(Type, string), ContainerRegistration> registrations = new Dictionary<(Type, string), ContainerRegistration>();

        /// <summary>
        /// Types being built on this thread, to report a dependency cycle instead of overflowing the stack.
        /// </summary>
        [ThreadStatic]
        private static List<Type> typesInBuild;

        public UnityContainer()
        {
            RegisterInstance(typeof(IUnityContainer), null, this, new ContainerControlledLifetimeManager());
        }

        public IEnumerable<ContainerRegistration> Registrations
        {
            get
            {
                lock (registrations)
                {
                    return registrations.Values.ToList();
                }
            }
        }

        public IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager)
        {
            if (from == null)
            {
                throw new ArgumentNullException(nameof(from));
            }

            to = to ?? from;
            if (!from.IsAssignableFrom(to))
            {
                throw new ArgumentException($"The type {to} cannot be assigned to {from}.");
            }

            return Add(new ContainerRegistration(from, to, name, lifetimeManager ?? new TransientLifetimeManager(), null));
        }

        public IUnityContainer RegisterInstance(Type type, string name, object instance, LifetimeManager lifetimeManager)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            lifetimeManager = lifetimeManager ?? new ContainerControlledLifetimeManager();
            lifetimeManager.SetValue(instance);
            return Add(new ContainerRegistration(type, instance?.GetType() ?? type, name, lifetimeManager, null));
        }

        public IUnityContainer RegisterFactory(Type type, string name, Func<IUnityContainer, object> factory, LifetimeManager lifetimeManager)
        {
            if (type == null || factory == null)
            {
                throw new ArgumentNullException(type == null ? nameof(type) : nameof(factory));
            }

            return Add(new ContainerRegistration(type, type, name, lifetimeManager ?? new TransientLifetimeManager(), factory));
        }

        public bool IsRegistered(Type type, string name)
        {
            lock (registrations)
            {
                return registrations.ContainsKey((type, name));
            }
        }

        public object Resolve(Type type, string name)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            try
            {
                return Build(type, name);
            }
            catch (ResolutionFailedException)
            {
                // A nested Resolve (from inside a constructor) has already wrapped the failure.
                throw;
            }
            catch (Exception ex)
            {
                throw new ResolutionFailedException(type, name,
                    $"Resolution of the dependency failed, type = \"{type.FullName}\", name = \"{name ?? "(none)"}\". {ex.GetType().Name}: {ex.Message}", ex);
            }
        }

        private IUnityContainer Add(ContainerRegistration registration)
        {
            lock (registrations)
            {
                registrations[(registration.RegisteredType, registration.Name)] = registration;
            }

            return this;
        }

        private object Build(Type type, string name)
        {
            ContainerRegistration registration;
            lock (registrations)
            {
                registrations.TryGetValue((type, name), out registration);
            }

            if (registration == null)
            {
                if (!IsConstructible(type))
                {
                    throw new InvalidOperationException($"The type {type.FullName} is not registered{(name == null ? string.Empty : " under the name \"" + name + "\"")} and cannot be constructed.");
                }

                return Construct(type);
            }

            var lifetime = registration.LifetimeManager;
            if (lifetime is TransientLifetimeManager)
            {
                return Create(registration);
            }

            // One lock per lifetime manager, so a singleton is built only once.
            lock (lifetime)
            {
                var existing = lifetime.GetValue();
                if (existing == null)
                {
                    existing = Create(registration);
                    lifetime.SetValue(existing);
                }

                return existing;
            }
        }

        private object Create(ContainerRegistration registration)
        {
            return registration.Factory != null ? registration.Factory(this) : Construct(registration.MappedToType);
        }

        private object Construct(Type type)
        {
            var building = typesInBuild ?? (typesInBuild = new List<Type>());
            if (building.Contains(type))
            {
                throw new InvalidOperationException("Circular dependency: " + string.Join(" -> ", building.Concat(new[] { type }).Select(t => t.Name)));
            }

            building.Add(type);
            try
            {
                var constructor = SelectConstructor(type);
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                for (var i = 0; i < parameters.Length; i++)
                {
                    var parameter = parameters[i];
                    arguments[i] = !CanSupply(parameter.ParameterType) && parameter.HasDefaultValue
                        ? parameter.DefaultValue
                        : Build(parameter.ParameterType, null);
                }

                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
            finally
            {
                building.RemoveAt(building.Count - 1);
            }
        }

        private ConstructorInfo SelectConstructor(Type type)
        {
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
            if (constructors.Count == 0)
            {
                throw new InvalidOperationException($"The type {type.FullName} has no public constructor.");
            }

            // With no fully suppliable constructor the longest is taken, so the error names what is missing.
            return constructors.FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanSupply(p.ParameterType)))
                   ?? constructors[0];
        }

        private bool CanSupply(Type type)
        {
            return IsRegistered(type, null) || IsConstructible(type);
        }

        private static bool IsConstructible(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                   && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructors().Length > 0;
        }
    }
}
