/*
 * A Prism module that adds the configuration screens to the shell. The constructor adds this
 * module's localized strings to the shared language manager. RegisterTypes shows a splash status
 * message and registers each view by name so region navigation can create it. OnInitialized then
 * places the navigation button in the top toolbar region. Prism runs RegisterTypes before
 * OnInitialized, so the button's type is registered before the region asks for it.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.ConfigurationModule.Views;
using Velteza.UI.Common.Localization;

namespace Dorroro.Gui.Modules.ConfigurationModule
{
    public class ConfigurationModule : IModule
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;

        public ConfigurationModule(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;

            // This runs at construction, so the resource strings are available before any view of
            // this module is built.
            LanguageManager.Instance.AddResourceManager(Properties.Resources.ResourceManager);
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            this.regionManager.RegisterViewWithRegion(TopologyModuleRegions.TopToolbarRegion, typeof(ConfigurationNavigationButton));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            eventAggregator.GetEvent<SplashStatusEvent>().Publish(Properties.Resources.Msg_ConfigurationModule_Initialization);

            //Register Content
            containerRegistry.Register<object, ConfigurationWorkspace>(nameof(ConfigurationWorkspace));
            containerRegistry.Register<object, ConfigurationNavigationButton>(nameof(ConfigurationNavigationButton));
            containerRegistry.Register<object, ConfigurationToolbar>(nameof(ConfigurationToolbar));
            // This name is not the class name, so navigation requests must use
            // "ConfigurationConnectionIndicator".
            containerRegistry.Register<object, ConfigurationConnectionIndicatorView>("ConfigurationConnectionIndicator");
            containerRegistry.Register<object, ConfigurationTopologyControl>(nameof(ConfigurationTopologyControl));
        }
    }
}
