// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Prism.Ioc;

namespace Prism.Modularity
{
    /// <summary>
    /// A module: registers its types, then is told that all of them are in place.
    /// </summary>
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public static class ModuleExtensions
    {
        /// <summary>
        /// Initializes a module outside the module manager, the way the manager does: its types are
        /// registered, then it is initialized, both with the container of <see cref="ContainerLocator"/>.
        /// </summary>
        public static void Initialize(this IModule module)
        {
            var container = ContainerLocator.Container ?? throw new InvalidOperationException("No container is set in ContainerLocator.");
            module.RegisterTypes(container);
            module.OnInitialized(container);
        }
    }

    /// <summary>
    /// The module classes the application loads.
    /// </summary>
    public interface IModuleCatalog
    {
        /// <summary>
        /// The module classes, in the order they are initialized.
        /// </summary>
        IEnumerable<Type> Modules { get; }

        /// <summary>
        /// Fills the catalog from its source; later calls do nothing.
        /// </summary>
        void Initialize();
    }

    /// <summary>
    /// A catalog of module classes added in code.
    /// </summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> modules = new List<Type>();
        private bool initialized;

        public IEnumerable<Type> Modules => modules.AsReadOnly();

        public ModuleCatalog AddModule(Type moduleType)
        {
            if (!IsModuleType(moduleType))
            {
                throw new ArgumentException($"{moduleType} is not a module class.", nameof(moduleType));
            }

            if (!modules.Contains(moduleType))
            {
                modules.Add(moduleType);
            }

            return this;
        }

        public void Initialize()
        {
            if (!initialized)
            {
                InnerLoad();
                initialized = true;
            }
        }

        /// <summary>
        /// Adds the modules of the catalog's source; a catalog filled in code has none to add.
        /// </summary>
        protected virtual void InnerLoad()
        {
        }

        /// <summary>
        /// A concrete class that implements this namespace's <see cref="IModule"/> or the older
        /// Microsoft.Practices.Prism.Modularity one.
        /// </summary>
        protected static bool IsModuleType(Type type)
        {
            return type != null && type.IsClass && !type.IsAbstract
                   && (typeof(IModule).IsAssignableFrom(type) || typeof(Microsoft.Practices.Prism.Modularity.IModule).IsAssignableFrom(type));
        }
    }

    /// <summary>
    /// A catalog of the module classes found in the assemblies of a folder.
    /// </summary>
    public class DirectoryModuleCatalog : ModuleCatalog
    {
        public string ModulePath { get; set; }

        /// <summary>
        /// Loads each DLL of <see cref="ModulePath"/> (in file name order) and adds its module classes.
        /// A file that is no .NET assembly, or whose assembly the program has already loaded, is skipped.
        /// </summary>
        protected override void InnerLoad()
        {
            if (string.IsNullOrEmpty(ModulePath))
            {
                throw new InvalidOperationException("ModulePath cannot contain a null value or be empty.");
            }

            if (!Directory.Exists(ModulePath))
            {
                throw new InvalidOperationException($"Directory {ModulePath} was not found.");
            }

            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(ModulePath, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                AssemblyName assemblyName;
                try
                {
                    assemblyName = AssemblyName.GetAssemblyName(file);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }

                if (loaded.Contains(assemblyName.Name))
                {
                    continue;
                }

                foreach (var type in GetLoadableTypes(Assembly.LoadFrom(file)).Where(IsModuleType))
                {
                    AddModule(type);
                }
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }

    public interface IModuleManager
    {
        /// <summary>
        /// Creates every module of the catalog through the container and initializes it.
        /// </summary>
        void Run();
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog moduleCatalog;
        private readonly IContainerExtension containerExtension;

        public ModuleManager(IModuleCatalog moduleCatalog, IContainerExtension containerExtension)
        {
            this.moduleCatalog = moduleCatalog;
            this.containerExtension = containerExtension;
        }

        /// <summary>
        /// Each module in turn is created, registers its types and is initialized; a module of the
        /// older kind is initialized by its Initialize method.
        /// </summary>
        public void Run()
        {
            moduleCatalog.Initialize();
            foreach (var moduleType in moduleCatalog.Modules)
            {
                var module = containerExtension.Resolve(moduleType);
                if (module is IModule current)
                {
                    current.RegisterTypes(containerExtension);
                    current.OnInitialized(containerExtension);
                }
                else
                {
                    ((Microsoft.Practices.Prism.Modularity.IModule)module).Initialize();
                }
            }
        }
    }
}
