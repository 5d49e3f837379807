/*
 * Wires the comparison feature into a Prism application. Prism calls RegisterTypes before
 * OnInitialized. RegisterTypes registers the data, topology and navigation managers as container
 * singletons and the views as named object registrations. OnInitialized then places views into the
 * toolbar and comparison regions. The constructor adds the module's resource manager to the shared
 * LanguageManager, so the localized strings, including the splash message published in
 * RegisterTypes, can be resolved.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.ComparisonModule.ComparisonManagement;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Dorroro.Gui.Modules.ComparisonModule.NavigationManagement;
using Dorroro.Gui.Modules.ComparisonModule.Views;
using Dorroro.TopologyControl.Comparison;
using Velteza.UI.Common.Localization;
namespace Dorroro.Gui.Modules.ComparisonModule
{
	public class ComparisonModule : IModule
	{
		private readonly IEventAggregator eventAggregator;

		private readonly IRegionManager regionManager;

		public ComparisonModule(IEventAggregator eventAggregator, IRegionManager regionManager)
		{
			this.eventAggregator = eventAggregator;
			this.regionManager = regionManager;
			LanguageManager.Instance.AddResourceManager(Dorroro.Gui.Modules.ComparisonModule.Properties.Resources.ResourceManager);
		}

		public void OnInitialized(IContainerProvider containerProvider)
		{
			// The returned instance is discarded; the call only forces the singleton registered in
			// RegisterTypes to be created now rather than on first use.
			IContainerProviderExtensions.Resolve<IComparisonModuleNavigationManager>(containerProvider);
			// Prism creates the registered view type when the named region is populated, so
			// nothing is built here.
			regionManager.RegisterViewWithRegion(TopologyModuleRegions.TopToolbarRegion, typeof(ComparisonNavigationButton));
			regionManager.RegisterViewWithRegion(ComparisonRegions.ComparisonRegion, typeof(ComparisonTopologyControl));
		}

		public void RegisterTypes(IContainerRegistry containerRegistry)
		{
			((PubSubEvent<string>)eventAggregator.GetEvent<SplashStatusEvent>()).Publish(Dorroro.Gui.Modules.ComparisonModule.Properties.Resources.Msg_ComparisonModule_Initialization);
			// Singletons mean every consumer of each interface shares one instance, so comparison
			// state set through one view is seen by the others.
			IContainerRegistryExtensions.RegisterSingleton<IComparisonDataManager, ComparisonDataManager>(containerRegistry);
			IContainerRegistryExtensions.RegisterSingleton<IComparisonOnlineTopologyManager, ComparisonOnlineTopologyManager>(containerRegistry);
			IContainerRegistryExtensions.RegisterSingleton<ITopologyAdvancedComparisonFactory, TopologyAdvancedComparisonFactory>(containerRegistry);
			IContainerRegistryExtensions.RegisterSingleton<ITopologyComparisonManager, TopologyComparisonManager>(containerRegistry);
			IContainerRegistryExtensions.RegisterSingleton<IComparisonModuleNavigationManager, ComparisonModuleNavigationManager>(containerRegistry);
			// Views are keyed by their type name as plain objects, so they can be resolved by that
			// string; these are not singletons, so each resolve builds a new view.
			IContainerRegistryExtensions.Register<object, ComparisonConfigurationWindow>(containerRegistry, typeof(ComparisonConfigurationWindow).Name);
			IContainerRegistryExtensions.Register<object, ComparisonWorkspace>(containerRegistry, typeof(ComparisonWorkspace).Name);
			IContainerRegistryExtensions.Register<object, ComparisonNavigationButton>(containerRegistry, typeof(ComparisonNavigationButton).Name);
			IContainerRegistryExtensions.Register<object, ComparisonToolbar>(containerRegistry, typeof(ComparisonToolbar).Name);
			IContainerRegistryExtensions.Register<object, ComparisonTopologyControl>(containerRegistry, typeof(ComparisonTopologyControl).Name);
		}
	}
}
