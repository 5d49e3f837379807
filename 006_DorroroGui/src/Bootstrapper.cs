/*
 * Starts the WPF application through Prism's Unity bootstrapper. It builds a module catalog from a
 * folder, fills the Unity container with services, views and view models, and then resolves and
 * shows the shell. Prism's Run calls ConfigureContainer before CreateShell and InitializeModules.
 * That is why options and the UI language are set up there first, then the splash and pcap check,
 * and only then the remaining registrations. Exceptions from the app domain, the UI dispatcher,
 * the network scanner and failed region navigation all end in LogException, which logs them and
 * tries to send a bug report on the startup thread.
 */
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;
using Dorroro.Common;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core;
using Dorroro.Core.CommunicationManager;
using Dorroro.Core.LicenseManagement;
using Dorroro.Core.OptionsManagerV2;
using Dorroro.Core.TopologyImporters;
using Dorroro.Core.TopologyImporters.AML;
using Dorroro.Core.UnifiedExportManager;
using Dorroro.Gui.Common.DeviceContextMenu;
using Dorroro.Gui.Common.Helpers;
using Dorroro.Gui.Common.MissingSnmpManagement;
using Dorroro.Gui.Common.ProfessionalContentManagement;
using Dorroro.Gui.Common.Services;
using Dorroro.Gui.Common.SyncManagement;
using Dorroro.Gui.Common.TermsAndConditionsManagement;
using Dorroro.Gui.Common.UpdateManagement;
using Dorroro.Gui.Common.VersionManagement;
using Dorroro.Gui.Common.WpfControls.Views;
using Dorroro.Gui.Common.Dialogs.Views;
using Dorroro.Gui.Dialogs.Management;
using Dorroro.Gui.Dialogs.ViewModels;
using Dorroro.Gui.Dialogs.Views;
using Dorroro.Gui.Views;
using Dorroro.Print;
using Dorroro.Utilities;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using ModulesInterop;
using ModulesInterop.ModuleTemplates.ModuleZoomContainer;
using Prism.Unity;
using Velteza.Common.Base;
using Velteza.Core.S7Dos;
using Velteza.Core.DataGridManagement;
using Velteza.Domain.Exceptions;
using Velteza.Scanner.Domain;
using Velteza.Services;
using Velteza.Services.Alm;
using Velteza.Services.Interfaces;
using Velteza.Services.Localization;
using Velteza.Services.Options;
using Velteza.Services.WinPcap;
using Velteza.UI.Common.DataGrid;
using Velteza.UI.Common.Events;
using Velteza.UI.Common.Interfaces;
using Velteza.UI.Common.Services;
using DialogService = Velteza.UI.Common.Services.DialogService;
using IDialogService = Velteza.UI.Common.Services.IDialogService;

namespace Dorroro.Gui
{
   public class Bootstrapper : UnityBootstrapper
   {
      /// <summary>
      /// Assigned in CreateShell during base.Run and used afterwards in Run, so it is null until
      /// Prism has reached the shell step.
      /// </summary>
      private IShell shell;
      /// <summary>
      /// Captured at the start of ConfigureContainer so that LogException can marshal report
      /// sending onto the thread that ran startup, even when the exception comes from another
      /// thread.
      /// </summary>
      private Dispatcher dispatcher;

      protected override IModuleCatalog CreateModuleCatalog()
      {
         // Modules are discovered by scanning the CoreModules folder under the application path
         // rather than being listed in code.
         return new DirectoryModuleCatalog
                {
                   ModulePath = Path.Combine(DorroroPath.DorroroAppPath, "CoreModules")
                };
      }

      protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
      {
         // Adds no mappings of its own; Prism's default region adapters are used unchanged.
         return base.ConfigureRegionAdapterMappings();
      }

      protected override DependencyObject CreateShell()
      {
         // Cleared first so a failed resolution does not leave an earlier shell in the field.
         shell = null;

         try
         {
            shell = Container.Resolve<IShell>();
         }
         catch (ResolutionFailedException ex)
         {
            // A missing library is rethrown as the unwrapped inner exception so callers can catch
            // LibraryMissingException directly.
            if (ex.InnerException is LibraryMissingException)
               throw ex.InnerException;
            // When the inner message names the pcap DLL, a WinpcapStoppedException replaces it;
            // any other failure is rethrown unchanged with its stack intact.
            if (ex.InnerException != null && ex.InnerException.Message.Contains("pnidwpcap.dll"))
               throw new WinpcapStoppedException();

            throw;
         }

         // IShell is mapped to MainWindow; the as-cast yields null if the resolved shell is not a
         // DependencyObject.
         return shell as DependencyObject;
      }

      public override void Run(bool runWithDefaultConfiguration)
      {
         // base.Run performs the whole Prism sequence, including CreateShell and
         // InitializeModules, so shell is set and modules are loaded when it returns.
         base.Run(runWithDefaultConfiguration);

         shell.Show();
         // Published only after Show, so the splash closes once the main window is visible.
         EventAggregator.GetEvent<CloseSplashEvent>().Publish(new CloseSplashEvent());
      }

      protected override void ConfigureContainer()
      {
         dispatcher = Dispatcher.CurrentDispatcher;

         // The base call registers Prism's framework services, including the IEventAggregator that
         // Run and the splash depend on.
         base.ConfigureContainer();

         // The options file is loaded, upgraded if needed and filled with defaults before anything
         // else can read options.
         var dorroRoOptionsManager = InitOptionsManager();
         Container.RegisterInstance<IOptionsManagerV2>(dorroRoOptionsManager, new ContainerControlledLifetimeManager());
         // One instance is registered under both options interfaces so code using either one
         // shares the same loaded settings.
         Container.RegisterInstance<Velteza.Common.Interfaces.IOptionsManagerV2>(dorroRoOptionsManager, new ContainerControlledLifetimeManager());
         Container.RegisterInstance<Velteza.Common.Interfaces.ILanguageManager>(LanguageManager.Instance, new ContainerControlledLifetimeManager());
         // Must follow the registration above because it resolves IOptionsManagerV2 from the
         // container.
         LoadAndSetLanguage();

         // ContainerControlledLifetimeManager keeps one instance per container, created on first
         // resolve and reused afterwards.
         Container.RegisterType<IDorroroLicenseManager, DorroroLicenseManager>(new ContainerControlledLifetimeManager());
         Container.RegisterType<IAlmService, AlmService>(new ContainerControlledLifetimeManager());

         // The splash is registered without a lifetime manager but resolved and initialized here
         // once, so it is up while the remaining startup work runs.
         Container.RegisterType<ISplash, SplashModule>();
         ((IModule)Container.Resolve<ISplash>()).Initialize();

         DorroroPcapChecker.Check();

         // These importer types have no lifetime manager, so each resolve creates a new instance.
         Container.RegisterType<TopologyDataProviders>();
         Container.RegisterType<ITopologyImportManager, TopologyImportManager>();
         Container.RegisterType<AmlDataProvider>();

         Container.RegisterType<IShell, MainWindow>(new ContainerControlledLifetimeManager());
         Container.RegisterType<object, DorroroCore>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IMessageBoxService, MessageBoxService>(new ContainerControlledLifetimeManager());
         Container.RegisterType<IPopupService, PopupService>(new ContainerControlledLifetimeManager());
         Container.RegisterType<IDialogService, DialogService>(new ContainerControlledLifetimeManager());
         Container.RegisterType<IModuleVersionManager, ModuleVersionManager>(new ContainerControlledLifetimeManager());

         Container.RegisterType<ITermsAndConditionsManager, TermsAndConditionsManager>(new ContainerControlledLifetimeManager());
         Container.RegisterType<IUpdateManager, UpdateManager>(new ContainerControlledLifetimeManager());
         Container.RegisterType<ICaptureManager, CaptureManager>(new ContainerControlledLifetimeManager());
         Container.RegisterType<object, ZoomContainerViewModel>(new ContainerControlledLifetimeManager());
         Container.RegisterType<IModuleVisuals, ModuleVisuals>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IIoTestModuleSettings, IoTestModuleSettings>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IUnifiedExportManager, UnifiedExportManager>(new ContainerControlledLifetimeManager());
         Container.RegisterType<IExportDataManager, ExportDataManager>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IDorroroDialogManager, DialogManager>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IWpfPrintManager, WpfPrintManager>(new ContainerControlledLifetimeManager());
         Container.RegisterType<ISyncDialogManager, SyncDialogManager>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IWinPcapService, WinPcapServiceWrapper>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IProfessionalContentManager, ProfessionalContentManager>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IDataGridManager, DataGridManager>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IDeviceIndicationManager, DeviceIndicationManager>(new ContainerControlledLifetimeManager());

         Container.RegisterType<IMissingSnmpPgPcUtilities, MissingSnmpPgPcUtilities>(new ContainerControlledLifetimeManager());
         Container.RegisterType<Velteza.Common.Interfaces.IPgPcChecker<IMissingSnmpPgPcUtilities>, PgPcChecker<IMissingSnmpPgPcUtilities>>(new ContainerControlledLifetimeManager());
         Container.RegisterType<IMissingSnmpManager, MissingSnmpManager>(new ContainerControlledLifetimeManager());

         // Creates a DataGridManager right away during container setup instead of on first use.
         Container.Resolve<DataGridManager>();

         Container.RegisterType<object, MainWindowViewModel>();

         // Named object registrations let Prism region navigation create views by name; the name
         // in RequestNavigate must match the name given here.
         Container.RegisterType<object, ConnectionIndicatorView>(nameof(ConnectionIndicatorView));
         // Registered under a literal name that differs from the class name, so navigation to it
         // must use "NetworkAdapterSelector".
         Container.RegisterType<object, NetworkAdapterSelectorView>("NetworkAdapterSelector");
         Container.RegisterType<object, WelcomeWorkspaceView>(nameof(WelcomeWorkspaceView));
         Container.RegisterType<object, DorroroLicenseWorkspace>(nameof(DorroroLicenseWorkspace));
         Container.RegisterType<object, BasicToolbarView>(nameof(BasicToolbarView));
         Container.RegisterType<object, HelpNavigationButton>(nameof(HelpNavigationButton));
         Container.RegisterType<object, AboutDorroroWorkspace>(nameof(AboutDorroroWorkspace));
         Container.RegisterType<object, NetworkAdapterSelectorToolbarView>(nameof(NetworkAdapterSelectorToolbarView));
         Container.RegisterType<object, HelpControl>(nameof(HelpControl));
         Container.RegisterType<object, AdvancedResetWindow>(nameof(AdvancedResetWindow));
         Container.RegisterType<object, HomeNavigationButton>(nameof(HomeNavigationButton));
         Container.RegisterType<object, ImRecordsWindow>(nameof(ImRecordsWindow));
         Container.RegisterType<object, VersionWindow>(nameof(VersionWindow));
         Container.RegisterType<object, SearchBoxControl>(nameof(SearchBoxControl));
         Container.RegisterType<object, EmptySearchBoxAreaControl>(nameof(EmptySearchBoxAreaControl));

         Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());

         Container.RegisterType<ISelectedDeviceHelper, SelectedDeviceHelper>(new ContainerControlledLifetimeManager());
         // Resolved eagerly so the singleton helper exists before the core and scanner are
         // created.
         Container.Resolve<ISelectedDeviceHelper>();

         // Both handlers are attached before DorroroCore and the scanner are resolved, so failures
         // during their construction are logged too. The dispatcher handler marks errors as
         // handled, which keeps the application running after a UI-thread exception.
         AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
         Dispatcher.CurrentDispatcher.UnhandledException += CurrentDispatcher_UnhandledException;

         // Resolving here forces creation of the core and the dialog manager, after the exception
         // handlers are in place.
         Container.Resolve<DorroroCore>();
         Container.Resolve<IDorroroDialogManager>();

         var networkScanner = Container.Resolve<INetworkScannerManager>();
         // Scanner failures are reported through an event instead of thrown, so they are routed
         // into the same logging path.
         networkScanner.UnexpectedException += NetworkScanner_UnexpectedException;

         var syncDialogManager = Container.Resolve<ISyncDialogManager>();
         // Init runs once on the singleton sync dialog manager before modules are initialized.
         syncDialogManager.Init();

         var regionManager = Container.Resolve<IRegionManager>();

         Container.Resolve<IMessageBoxService>();
         // Runs last in setup; regions added later are still covered through the CollectionChanged
         // subscription.
         AddLoggingEventHandlers(regionManager);
      }

      private void NetworkScanner_UnexpectedException(object sender, ExceptionEventArgs e)
      {
         LogException(e.Exception);
      }

      protected override void InitializeModules()
      {
         base.InitializeModules();
         // After all modules are initialized, the workspace region opens the license workspace
         // registered under the same name above; a failure is logged through NavigationFailed.
         Container.Resolve<IRegionManager>().RequestNavigate("WorkspaceRegion", nameof(DorroroLicenseWorkspace));
      }

      private OptionsManager InitOptionsManager()
      {
         var dorroRoOptionsManager = new OptionsManager(DorroroPath.AppDataSubDirectory);
         // With no options file in the current format, the old-format options are read and
         // upgraded into the new manager before loading.
         if (!File.Exists(dorroRoOptionsManager.OptionsFilePath))
         {
            var oldOptionsReader = new OldOptionsReader(DorroroPath.AppDataSubDirectory);
            oldOptionsReader.Load();
            new OptionsUpgrade(dorroRoOptionsManager, oldOptionsReader).Upgrade();
         }
         dorroRoOptionsManager.LoadOptions();

         // Defaults are applied after loading, so they operate on the options as read or upgraded.
         OptionManagerDefaultSettings.LoadDefaultSettings(dorroRoOptionsManager);

         return dorroRoOptionsManager;
      }

      private void LoadAndSetLanguage()
      {
         var iOptionsManager = Container.Resolve<IOptionsManagerV2>();
         var currentCultureOption = iOptionsManager.GetOptionValue<string>("Culture");
         // First throws if no English language is available; English is the fallback when the
         // chosen culture is not offered.
         var defaultCulture = LanguageManager.Instance.Languages.First(c => c.TwoLetterISOLanguageName.Equals("en", StringComparison.InvariantCultureIgnoreCase));
         // A stored Culture option wins; without one the system UI language is used. Example: no
         // option and system "fr" with no French entry gives English.
         var cultureName = currentCultureOption.IsSuccess ? currentCultureOption.Value : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

         var applicationCulture = LanguageManager.Instance.Languages.FirstOrDefault(c => c.TwoLetterISOLanguageName.Equals(cultureName, StringComparison.InvariantCultureIgnoreCase));
         LanguageManager.Instance.CurrentUICulture = applicationCulture ?? defaultCulture;
         // The chosen language is written back, so the next start reads it from the Culture
         // option.
         iOptionsManager.SetOptionValue("Culture", LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName, false);

         var listSeparartor = iOptionsManager.GetOptionValue<string>("ListSeparator");
         // With no stored separator, the one from the chosen culture is used and saved, for
         // example ";" for German cultures.
         if (listSeparartor.IsFailure)
         {
            var listSeparatorFromCulture = LanguageManager.Instance.CurrentUICulture.TextInfo.ListSeparator;
            iOptionsManager.SetOptionValue("ListSeparator", listSeparatorFromCulture, false);
            LanguageManager.Instance.ListSeparator = listSeparatorFromCulture;
         }
         else
         {
            LanguageManager.Instance.ListSeparator = listSeparartor.Value;
         }
      }

      /// <summary>
      /// Resolved from the container on every access rather than cached in a field.
      /// </summary>
      private IEventAggregator EventAggregator => Container.Resolve<IEventAggregator>();

      private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
      {
         LogException((Exception)e.ExceptionObject);
      }

      private void CurrentDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
      {
         LogException(e.Exception);
         e.Handled = true;
      }

      /// <summary>
      /// Subscribes to navigation failures of regions that exist now and, via CollectionChanged, of
      /// regions added later.
      /// </summary>
      private void AddLoggingEventHandlers(IRegionManager regionManager)
      {
         foreach (IRegion r in regionManager.Regions)
         {
            r.NavigationService.NavigationFailed += NavigationService_NavigationFailed;
         }

         regionManager.Regions.CollectionChanged += Regions_CollectionChanged;
      }

      private void Regions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Remove and reset notifications carry no new items, so there is nothing to subscribe to.
         if (e.NewItems == null)
            return;

         foreach (IRegion region in e.NewItems)
         {
            region.NavigationService.NavigationFailed += NavigationService_NavigationFailed;
         }
      }

      private void NavigationService_NavigationFailed(object sender, RegionNavigationFailedEventArgs e)
      {
         // Failures that carry no exception are not logged.
         if (e.Error != null)
            LogException(e.Error);
      }

      private void LogException(Exception exception)
      {
         DorroroLogger.LogException(exception);
         // Invoke blocks the calling thread until the report attempt on the startup dispatcher has
         // finished.
         dispatcher.Invoke(() =>
         {
            try
            {
               // The bug report view model is resolved at report time, so it is not created unless
               // an exception occurs.
               BugreportViewModel dorroroBugreportViewModel = Container.Resolve<BugreportViewModel>();
               dorroroBugreportViewModel.CollectData();
               dorroroBugreportViewModel.SendReport(true);
            }
            catch (Exception)
            {
               //Wenn das senden des Reportes nicht funktioniert dann gibt es leider nichts zu tun.
            }
         });
      }
   }
}
