using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Modules.SnapshotModule.DataManagement;
using Dorroro.Gui.Modules.SnapshotModule.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Velteza.Common.Interfaces;

namespace Dorroro.Gui.Modules.SnapshotModule
{
	/// <summary>
	/// Snapshot module: the offline topology's data manager and the views that the snapshot
	/// workspace navigates to by name.
	/// </summary>
	public class SnapshotModule : IModule
	{
		private readonly IEventAggregator eventAggregator;

		public SnapshotModule(IEventAggregator eventAggregator, ILanguageManager languageManager)
		{
			this.eventAggregator = eventAggregator;
			// Added in the constructor, so the localized splash text in RegisterTypes can already
			// be looked up.
			languageManager.AddResourceManager(Properties.Resources.ResourceManager);
		}

		public void OnInitialized(IContainerProvider containerProvider)
		{
			// Resolved here only to create the singleton at startup instead of on first use; the
			// instance is not kept.
			containerProvider.Resolve<IOfflineTopologyDataManager>();
		}

		public void RegisterTypes(IContainerRegistry containerRegistry)
		{
			// Published before the registrations below.
			eventAggregator.GetEvent<SplashStatusEvent>().Publish(Properties.Resources.Msg_SnapshotModule_Initialization);

			containerRegistry.RegisterSingleton<IOfflineTopologyDataManager, OfflineTopologyDataManager>();

			// Each view is registered under its type name, which is the name that navigation asks
			// for. Renaming a class changes that name.
			containerRegistry.Register<object, SnapshotWorkspace>(typeof(SnapshotWorkspace).Name);
			containerRegistry.Register<object, SnapshotToolbar>(typeof(SnapshotToolbar).Name);
			containerRegistry.Register<object, SnapshotTopologyControl>(typeof(SnapshotTopologyControl).Name);
			containerRegistry.Register<object, SnapshotConnectionIndicatorView>(typeof(SnapshotConnectionIndicatorView).Name);
		}
	}
}
