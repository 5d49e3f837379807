/*
 * A Prism module that sets up the IO check part of the program. Its constructor stores the
 * injected event aggregator and region manager and adds this module's resource strings to the
 * shared language manager. Prism then calls RegisterTypes before OnInitialized, and all of the
 * setup happens in RegisterTypes. It posts a splash status message and creates the IO check core.
 * It attaches the description and navigation views to main-window regions and registers the
 * remaining views in the container under string names.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.IOCheckModule.Views;
using ModulesInterop.ModuleTemplates.ASiModule.Views;
using ModulesInterop.ModuleTemplates.ModuleZoomContainer;
using Dorroro.IoCheckerControls.Views;
using Velteza.UI.Common.Localization;
using Dorroro.Gui.Modules.IOCheckModule.Properties;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;

namespace Dorroro.Gui.Modules.IOCheckModule
{
    public class IoCheckModule : IModule
    {
        /// <summary>
        /// Used only in RegisterTypes, to publish the splash status message.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Used only in RegisterTypes, to attach views to the main window's regions.
        /// </summary>
        private readonly IRegionManager regionManager;

        public IoCheckModule(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;

            // Adding the resource manager in the constructor makes this module's localized texts
            // reachable through the language manager before RegisterTypes or any view of the
            // module runs.
            LanguageManager.Instance.AddResourceManager(Gui.Modules.IOCheckModule.Properties.Resources.ResourceManager);
        }

        #region IModule Members

        /// <summary>
        /// Left empty because RegisterTypes already does all of the setup.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            //// Called after module is initialized
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The status goes out before the core is created and the views are registered, so a
            // splash screen can show it while that work runs.
            this.eventAggregator.GetEvent<SplashStatusEvent>().Publish(IOCheckModule.Properties.Resources.Msg_IOCheckModule_Initialization);

            // The IO check's own parts (its managers, state and data managers, alarm log, IO-test
            // API) go into the container that the program and its core set up, as the interop's do.
            new IoCheckerApplication.IoCheckCore();

            // ----------------------------------------------
            // Register views to regions
            // ----------------------------------------------
            // Navigation
            regionManager.RegisterViewWithRegion(MainWindowRegions.ModuleDescriptionRegion, typeof(IoCheckModuleDescriptionView));
            // The ViewSortHint values on these view classes ("10" and "20") decide where each view
            // sits among other views in the same region.
            regionManager.RegisterViewWithRegion(MainWindowRegions.ModuleNavigationRegion, typeof(IoCheckModuleNavigationButton));


            // ----------------------------------------------
            // Register types
            // ----------------------------------------------
            containerRegistry.Register<object, ZoomContainerWindow>("ZoomContainerWindow");
            // Each view is registered as object under a string key, so it is resolved by that name
            // and a new instance is built each time. Its view model comes in through the
            // constructor.
            containerRegistry.Register<object, SetAddressDialogView>("SetAddressDialogView");

            // Workspace
            containerRegistry.Register<object, IoCheckWorkspace>("IoCheckWorkspace");
            // Most keys equal the class name. A lookup with any other string finds nothing.
            containerRegistry.Register<object, IoCheckNavigationButton>("IoCheckNavigationButton");

            containerRegistry.Register<object, IoCheckToolbar>("IoCheckToolbar");
            containerRegistry.Register<object, IoCheckControl>("IoCheckControl");
            containerRegistry.Register<object, IoCheckDevice>("IoCheckDevice");
            containerRegistry.Register<object, ParameterControl>("ParameterControl");
            containerRegistry.Register<object, DiagnosticsControl>("DiagnosticsControl");
            containerRegistry.Register<object, ParameterAssignmentControl>("ParameterAssignmentControl");

            containerRegistry.Register<object, DeviceSelectionList>("DeviceSelectionList");

            containerRegistry.Register<object, IoCheckDeviceInfoControl>("IoCheckDeviceInfoControl");
            // This key drops the "View" suffix of the class name, so callers must use
            // "IoCheckConnectionIndicator".
            containerRegistry.Register<object, IoCheckConnectionIndicatorView>("IoCheckConnectionIndicator");

            // Protocol

            containerRegistry.Register<object, ProtocolControl>("ProtocolControl");
            // The protocol control and these toolbars are each resolved separately by name.
            containerRegistry.Register<object, ProtocolToolbar>("ProtocolToolbar");
            containerRegistry.Register<object, EventsToolbar>("EventsToolbar");
            containerRegistry.Register<object, AlarmsToolbar>("AlarmsToolbar");
            containerRegistry.Register<object, ParametersToolbar>("ParametersToolbar");

            // Toolbar
            containerRegistry.Register<object, IoCheckLeftToolbar>("IoCheckLeftToolbar");
        }
    }
    #endregion
}
