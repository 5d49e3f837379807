using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.DeviceContextMenu;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.TopologyModule.DataManagement;
using Dorroro.Gui.Modules.TopologyModule.NavigationManagement;
using Dorroro.Gui.Modules.TopologyModule.Views;
using Dorroro.TopologyControl.ArDomainManagement;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Velteza.Common.Interfaces;

namespace Dorroro.Gui.Modules.TopologyModule
{
	/// <summary>
	/// Topology module class implementing <see cref="IModule"/>
	/// </summary>
	#region class TopologyModule
	public class TopologyModule : IModule
	{
		#region fields
		private readonly IEventAggregator eventAggregator;
		private readonly IRegionManager regionManager;
		#endregion // fields

		#region TopologyModule( EventAggregator eventAggregator, RegionManager regionManager, ILanguageManager languageManager )
		/// <summary>
		/// Initializes a new instance of the <see cref="TopologyModule"/> class.
		/// </summary>
		/// <param name="eventAggregator">The event aggregator.</param>
		/// <param name="regionManager">The region manager.</param>
		/// <param name="languageManager">The language manager.</param>
		public TopologyModule( IEventAggregator eventAggregator, IRegionManager regionManager, ILanguageManager languageManager )
		{
			// The constructor runs before RegisterTypes, so both services are held for later use
			// there.
			this.eventAggregator = eventAggregator;
			this.regionManager = regionManager;
			// Adds this module's resource strings to the language manager so its localized text
			// can be looked up.
			languageManager.AddResourceManager(Properties.Resources.ResourceManager);
		}
		#endregion // TopologyModule( EventAggregator eventAggregator, RegionManager regionManager, ILanguageManager languageManager )

		#region IModule Members
		/// <summary>
	/// Notifies the module that it has be initialized.
	/// </summary>
	public void OnInitialized( IContainerProvider containerProvider )
		{
			// Resolving the singleton is what creates the navigation manager; without this call it
			// would only be built when first requested.
			containerProvider.Resolve<ITopologyModuleNavigationManager>();
		}

		/// <summary>
		/// Registers the views with their regions and the module's services and views with the container.
	/// </summary>
	/// <param name="containerRegistry">The container registry used to register the types.</param>
		public void RegisterTypes( IContainerRegistry containerRegistry )
		{
			// Publishes the splash status first, so the message shows while the registrations
			// below run.
			eventAggregator.GetEvent<SplashStatusEvent>().Publish(Properties.Resources.Msg_TopologyModule_Initialization);

			//Register views with regions (Region, View)
			regionManager.RegisterViewWithRegion(TopologyModuleRegions.TopToolbarRegion, typeof(TopologyNavigationButton));
			// The description view and navigation button go into regions of the main window, not
			// this module's own regions.
			regionManager.RegisterViewWithRegion(MainWindowRegions.ModuleDescriptionRegion, typeof(TopologyModuleDescriptionView));
			regionManager.RegisterViewWithRegion(MainWindowRegions.ModuleNavigationRegion, typeof(TopologyModuleNavigationButton));

			//Register services
			containerRegistry.RegisterSingleton<IOnlineTopologyDataManager, OnlineTopologyDataManager>();
			// One AR domain manager for the topology views and the device context menu.
			containerRegistry.RegisterSingleton<IArDomainManager, ArDomainManager>();
			containerRegistry.RegisterSingleton(typeof(ISimpleArDomainManager), c => c.Resolve<IArDomainManager>());

			//Register views
			containerRegistry.Register<object, TopologyWorkspace>(typeof(TopologyWorkspace).Name);
			// Each view is registered under its type name as an object, so navigation can resolve
			// it by that string; renaming a class changes its key.
			containerRegistry.Register<object, TopologyNavigationButton>(typeof(TopologyNavigationButton).Name);
			containerRegistry.Register<object, TopologyToolbar>(typeof(TopologyToolbar).Name);
			containerRegistry.Register<object, OnlineTopologyControl>(typeof(OnlineTopologyControl).Name);
			containerRegistry.Register<object, TopologyConnectionIndicatorView>(typeof(TopologyConnectionIndicatorView).Name);
			containerRegistry.Register<object, TopologyToolbarTop>(typeof(TopologyToolbarTop).Name);

			//Register navigation manager
			containerRegistry.RegisterSingleton<ITopologyModuleNavigationManager, TopologyModuleNavigationManager>();
		}
		#endregion
	}
	#endregion // TopologyModule
}
