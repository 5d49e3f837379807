// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Prism.Unity
{
    /// <summary>
    /// Starts a Prism application on a Unity container. <see cref="Run(bool)"/> calls, in this order:
    /// CreateModuleCatalog, ConfigureModuleCatalog, CreateContainer, ConfigureContainer,
    /// ConfigureRegionAdapterMappings, CreateShell, InitializeShell (when there is a shell), InitializeModules.
    /// </summary>
    public abstract class UnityBootstrapper
    {
        private bool useDefaultConfiguration = true;

        public IUnityContainer Container { get; protected set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            Run(true);
        }

        /// <summary>
        /// Runs the start; with <paramref name="runWithDefaultConfiguration"/> false the event aggregator,
        /// region infrastructure and module manager are left for the application to register.
        /// </summary>
        public virtual void Run(bool runWithDefaultConfiguration)
        {
            useDefaultConfiguration = runWithDefaultConfiguration;
            ModuleCatalog = CreateModuleCatalog() ?? throw new InvalidOperationException("CreateModuleCatalog returned no catalog.");
            ConfigureModuleCatalog();
            Container = CreateContainer() ?? throw new InvalidOperationException("CreateContainer returned no container.");
            ConfigureContainer();
            ConfigureRegionAdapterMappings();
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }

            InitializeModules();
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        /// <summary>
        /// Adds modules to the catalog in code; the base catalog takes its modules as they are.
        /// </summary>
        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual IUnityContainer CreateContainer()
        {
            return new UnityContainer();
        }

        /// <summary>
        /// Makes the container reachable through <see cref="ContainerLocator"/>, <see cref="ServiceLocator"/> and
        /// Prism's container interfaces, and registers the module catalog and, by default, one event aggregator
        /// (under both aggregator interfaces), the region manager, the region adapter mappings and the module manager.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            var extension = new UnityContainerExtension(Container);
            ContainerLocator.SetContainerExtension(() => extension);
            var serviceLocator = new UnityServiceLocatorAdapter(Container);
            Container.RegisterInstance<IServiceLocator>(serviceLocator);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
            Container.RegisterInstance(ModuleCatalog);

            if (useDefaultConfiguration)
            {
                var eventAggregator = new EventAggregator();
                Container.RegisterInstance<IEventAggregator>(eventAggregator);
                Container.RegisterInstance<Microsoft.Practices.Prism.Events.IEventAggregator>(eventAggregator);
                Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
                Container.RegisterType<RegionAdapterMappings>(new ContainerControlledLifetimeManager());
                Container.RegisterType<IModuleManager, ModuleManager>(new ContainerControlledLifetimeManager());
            }
        }

        /// <summary>
        /// Maps Selector, ItemsControl and ContentControl hosts to their region adapters.
        /// </summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            if (!Container.IsRegistered(typeof(RegionAdapterMappings), null))
            {
                return null;
            }

            return Container.Resolve<RegionAdapterMappings>().RegisterDefaults();
        }

        protected abstract DependencyObject CreateShell();

        /// <summary>
        /// Prepares the shell before the modules start; the application shows it.
        /// </summary>
        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }

        /// <summary>
        /// The service locator over the Unity container.
        /// </summary>
        private sealed class UnityServiceLocatorAdapter : IServiceLocator
        {
            private readonly IUnityContainer container;

            public UnityServiceLocatorAdapter(IUnityContainer container)
            {
                this.container = container;
            }

            public object GetService(Type serviceType)
            {
                return GetInstance(serviceType, null);
            }

            public object GetInstance(Type serviceType, string key)
            {
                return container.Resolve(serviceType, key);
            }

            public TService GetInstance<TService>()
            {
                return (TService)GetInstance(typeof(TService), null);
            }
        }
    }
}
