/*
 * Prism module that wires up the settings feature. The constructor adds the module's string
 * resources to the language manager. RegisterTypes registers the shared services as singletons,
 * registers each settings view for navigation by its type name, and places three views into their
 * regions. OnInitialized does nothing, so all setup happens in the constructor and during type
 * registration.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.Settings.Management;
using Dorroro.Gui.Modules.Settings.Views;
using Dorroro.Gui.Modules.Settings.Properties;
using Velteza.Common.Interfaces;
using Velteza.Core.S7Dos;

namespace Dorroro.Gui.Modules.Settings
{
    public class SettingsModule : IModule
    {
        private readonly IRegionManager regionManager;

        public SettingsModule(IRegionManager regionManager, ILanguageManager languageManager)
        {
            this.regionManager = regionManager;

            // This runs in the constructor, so the module's localized strings are added before any
            // of its views are resolved.
            languageManager.AddResourceManager(Resources.ResourceManager);
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered as singletons, so every resolution returns the same instance for the life
            // of the container.
            containerRegistry.RegisterSingleton<ISettingsPgPcUtilities, SettingsPgPcUtilities>();
            containerRegistry.RegisterSingleton<IPgPcChecker<ISettingsPgPcUtilities>, PgPcChecker<ISettingsPgPcUtilities>>();
            containerRegistry.RegisterSingleton<ISettingsNavigationManager, SettingsNavigationManager>();
            // Each view is registered under object, keyed by its class name, which is how Prism
            // region navigation resolves a view from a target name; a plain Register gives a new
            // view instance on each resolution.
            containerRegistry.Register<object, SettingsWorkspaceView>(typeof(SettingsWorkspaceView).Name);
            containerRegistry.Register<object, SettingsNavigationToolbarView>(typeof(SettingsNavigationToolbarView).Name);
            containerRegistry.Register<object, SettingsNavigationBarView>(typeof(SettingsNavigationBarView).Name);
            containerRegistry.Register<object, SettingsTopNavigationBarView>(typeof(SettingsTopNavigationBarView).Name);
            containerRegistry.Register<object, SettingsGeneralSectionView>(typeof(SettingsGeneralSectionView).Name);
            containerRegistry.Register<object, SettingsGsdmlManagerSectionView>(typeof(SettingsGsdmlManagerSectionView).Name);
            containerRegistry.Register<object, SettingsGsdmlManagerToolbarView>(typeof(SettingsGsdmlManagerToolbarView).Name);
            containerRegistry.Register<object, SettingsDefaultToolbarView>(typeof(SettingsDefaultToolbarView).Name);
            containerRegistry.Register<object, SettingsModuleDescriptionView>(typeof(SettingsModuleDescriptionView).Name);
            containerRegistry.Register<object, SettingsDefaultWorkspaceView>(typeof(SettingsDefaultWorkspaceView).Name);

            // RegisterViewWithRegion adds each view whenever the named region is created, so these
            // three appear without explicit navigation; their ViewSortHint values set their order
            // among the views in a shared region.
            regionManager.RegisterViewWithRegion(MainWindowRegions.ModuleDescriptionRegion, typeof(SettingsModuleDescriptionView));
            regionManager.RegisterViewWithRegion(SettingsModuleRegions.NavigationRegion, typeof(SettingsNavigationBarView));
            regionManager.RegisterViewWithRegion(MainWindowRegions.ModuleNavigationRegion, typeof(SettingsModuleNavigationButton));
        }
    }
}
