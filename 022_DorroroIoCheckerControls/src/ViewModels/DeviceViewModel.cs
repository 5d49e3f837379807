/*
 * Builds and holds the module view wrappers shown for one device, and keeps the selected wrapper
 * in step with the data manager's selected module. Views are rebuilt from three places: the data
 * manager's AreModulesLoaded notification, which is run on the constructing thread's dispatcher;
 * navigation to the view; and UpdateModuleViewEvent, which swaps the view of a single module.
 * Every full rebuild goes through LoadModules, which reloads only when the module list or UI
 * language changed, asks the module visuals service for each view, then resolves module ranges.
 * Selection flows both ways between SelectedViewModel and Update, and an equality check in the
 * setter ends repeated assignment.
 */
namespace Dorroro.IoCheckerControls.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using Prism.Events;
using Prism.Regions;
using Velteza.Common.Interfaces;
using Gui.Common.Events.IOCheck;
using Gui.Common.ViewModels;
using Dorroro.IoCheckerControls.Properties;
using Velteza.Scanner.Domain.Utils;
using Velteza.Common.Base;
using ModulesInterop;
using ModulesInterop.ViewCreators.Domain;

/// <summary>
/// Device view model class
/// Contains all module views
/// </summary>
public class DeviceViewModel : Velteza.Common.ViewModels.ViewModelBase, INavigationAware
{
   #region Fields (13) 

    /// <summary>
    /// Holds one wrapper per module that got a view, so it can hold fewer entries than
    /// DataManager.Modules when view creation returns null for some modules.
    /// </summary>
    private ObservableCollection<ModuleViewsViewModel> moduleViews;
    private ModuleViewsViewModel currentModuleViews;
    private readonly IEventAggregator eventAggregator;
    private ModuleViewsViewModel selectedViewModel;
    private IIoCheckerStateManager stateManager;
    private IIoCheckDataManager dataManager;
    private readonly Dispatcher dispatcher;
    private readonly IModuleVisuals moduleVisuals;
    private readonly ILanguageManager languageManager;
    private double transparency;
    private string deviceViewName;
    /// <summary>
    /// Copied from DataManager.AreModulesLoaded after a reload; while it is false, each navigation
    /// to this view calls LoadModules again.
    /// </summary>
    private bool areModulesLoaded = false;
    /// <summary>
    /// The UI culture the current views were built for; it is compared by two-letter language name
    /// to decide whether the views must be rebuilt.
    /// </summary>
    private CultureInfo currentLanguage;

    #endregion Fields 

    #region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceViewModel" /> class.
    /// </summary>
    /// <param name="dataManager">The data manager.</param>
    /// <param name="stateManager">The state manager.</param>
    /// <param name="eventAggregator">The event aggregator.</param>
    /// <param name="moduleVisuals">The module visuals.</param>
    /// <param name="languageManager">The language manager.</param>
    public DeviceViewModel(IIoCheckDataManager dataManager, IIoCheckerStateManager stateManager, IEventAggregator eventAggregator, IModuleVisuals moduleVisuals, ILanguageManager languageManager)
    {
        // Captures the dispatcher of the constructing thread, so this view model must be created
        // on the UI thread; data manager notifications run their work on it.
        this.dispatcher = Dispatcher.CurrentDispatcher;
        this.StateManager = stateManager;
        this.ModuleViews = new ObservableCollection<ModuleViewsViewModel>();
        this.eventAggregator = eventAggregator;
        this.DataManager = dataManager;
        this.moduleVisuals = moduleVisuals;
        this.languageManager = languageManager;
        this.currentLanguage = languageManager.CurrentUICulture;

        this.Transparency = 0.7;

        this.eventAggregator.GetEvent<UpdateModuleViewEvent>().Subscribe(this.UpdateOnDemandModule);
        // Must run after DataManager is assigned, because Initialize subscribes to that object's
        // change notifications.
        this.Initialize();
    }
    #endregion Constructors 

    #region Properties (7) 
    /// <summary>
    /// Gets or sets the transparency.
    /// </summary>
    /// <value>
    /// The transparency.
    /// </value>
    public double Transparency
    {
        get { return this.transparency; }
        set
        {
            this.transparency = value;
            this.OnPropertyChanged("Transparency");
        }
    }

    /// <summary>
    /// Gets or sets the name of the device view.
    /// </summary>
    /// <value>
    /// The name of the device view.
    /// </value>
    public string DeviceViewName
    {
        get { return this.deviceViewName; }
        set
        {
            this.deviceViewName = value;
            this.OnPropertyChanged("DeviceViewName");
        }
    }

    /// <summary>
    /// Gets or sets the data manager.
    /// </summary>
    /// <value>
    /// The data manager.
    /// </value>
    public IIoCheckDataManager DataManager
    {
        get
        {
            return this.dataManager;
        }

        set
        {
            this.dataManager = value;
            this.OnPropertyChanged("DataManager");
        }
    }

    /// <summary>
    /// Gets or sets the state manager.
    /// </summary>
    /// <value>
    /// The state manager.
    /// </value>
    public IIoCheckerStateManager StateManager
    {
        get
        {
            return this.stateManager;
        }

        set
        {
            this.stateManager = value;
            this.OnPropertyChanged("StateManager");
        }
    }

    /// <summary>
    /// Gets or sets the module views.
    /// </summary>
    /// <value>
    /// The module views.
    /// </value>
    public ObservableCollection<ModuleViewsViewModel> ModuleViews
    {
        get
        {
            return this.moduleViews;
        }

        set
        {
            this.moduleViews = value;
            this.OnPropertyChanged("ModuleViews");
        }
    }

    /// <summary>
    /// Gets or sets the selected view model.
    /// </summary>
    /// <value>
    /// The selected view model.
    /// </value>
    public ModuleViewsViewModel SelectedViewModel
    {
        get
        {
            return this.selectedViewModel;
        }

        set
        {
            // The guard stops the data manager from being written again when Update assigns the
            // wrapper already selected, which ends a loop if writing SelectedModule raises its
            // notification at once; PropertyChanged below is still raised every time.
            if (this.selectedViewModel != value)
            {
                this.selectedViewModel = value;

                if (this.selectedViewModel != null)
                {
                    this.DataManager.SelectedModule = this.selectedViewModel.Module;
                    this.DataManager.IsModuleSelected = true;
                }
                else
                {
                    // Only the flag is cleared; DataManager.SelectedModule keeps its previous
                    // module.
                    this.DataManager.IsModuleSelected = false;
                }
            }

            this.OnPropertyChanged("SelectedViewModel");
        }
    }
    #endregion Properties 

    #region Methods (21) 

    // Public Methods (3) 

    /// <summary>
    /// The update device name
    /// </summary>
    public void UpdateDeviceName()
    {
        // With an empty station name the previous DeviceViewName is kept; the readable name, not
        // NameOfStation, goes into the resource format string.
        if (!string.IsNullOrEmpty(this.DataManager.Device.NameOfStation))
        {
            string deviceName = this.DataManager.Device.ReadableNameOfStation;
            this.DeviceViewName = string.Format(Resources.Msg_IoCheckerControls_ViewModels_Device_DeviceView, deviceName);
        }
    }

    /// <summary>
    /// Leaves the module list unchanged and only reports: true when there are at least two modules,
    /// the device ID is 773 and the module at list position 1 is in the Power category.
    /// LoadAllModules then skips the module whose ModuleIndex is 1.
    /// </summary>
    private bool RemovePowerModule()
    {
        bool isPowerModuleRemoved = false;

        if (this.DataManager.Modules.Count >= 2 &&
                ((773 == this.DataManager.Device.DeviceID) &&
                    (this.DataManager.Modules[1].Category == IoCheckerModuleCategory.Power)))
        {
            isPowerModuleRemoved = true;
        }

        return isPowerModuleRemoved;
    }

    /// <summary>
    /// Loads the views.
    /// </summary>
    public void LoadModules()
    {
        // When neither the module list nor the UI language changed, the existing views are kept
        // and only the cursor is reset.
        if (this.CheckAvailableViews())
        {
            this.ModuleViews.Clear();
            this.UpdateDeviceName();

            // For devices in OneModuleDevices, only the last module gets a view, and the whole
            // module list is passed along with it.
            if (ExtraTreatment.OneModuleDevices.Contains(this.DataManager.Device.DeviceID))
            {
                var module = this.DataManager.Modules[this.DataManager.Modules.Count - 1];
                this.LoadOnDemandModule(module.Device.DeviceID, module, this.DataManager.Modules.ToList());
            }
            else
            {
                this.LoadAllModules();
            }
            
            // Ranges are resolved for every module, including those that got no view.
            this.UpdateModuleRanges();
            // The data manager's flag is copied rather than set to true, so a load that ran before
            // the data manager finished still lets OnNavigatedTo try again.
            this.areModulesLoaded = this.DataManager.AreModulesLoaded;
        }
        
        // Runs on every call, including when nothing was reloaded, and clears any override cursor
        // set elsewhere.
        Mouse.OverrideCursor = null;
    }

    private void UpdateModuleRanges()
    {
        foreach (var module in this.dataManager.Modules)
        {
            module.ResolveRanges();
        }
    }

    private void LoadAllModules()
    {
        bool isPowerModuleRemoved = this.RemovePowerModule();
        bool isFirstDap = false;

        foreach (var module in this.DataManager.Modules)
        {
            int deviceId = module.Device.DeviceID;

            // Check if it is the second DAP 
            if (isFirstDap && deviceId == 787 && (module.Category != IoCheckerModuleCategory.DummyModule))
            {
                deviceId = 788;
            }

            // Uses the possibly remapped ID, so only modules treated as 788 whose ident number is
            // in ExtraTreatment's removed power module list are dropped.
            bool isPowerModuleXFCRemoved = (deviceId == 788) && ExtraTreatment.Et200ALRemovedPowerModules.Contains(module.ModuleIdentNumber);

            // ET200AL has a bug. It reports a power module XFC (26H, 28H, 29H) - remove it!
            this.ResolveGaps(module, deviceId);

            // ResolveGaps has already run, so a module dropped here still has its gap flags set.
            if (!isPowerModuleXFCRemoved)
            {
                // To temporary check if remove of power module test are passing then do not load:
                // the first removed power module, otherwise - load it
                if (!isPowerModuleRemoved ||
                    (isPowerModuleRemoved && module.Module.ModuleIndex != 1))
                {
                    // Load this view on demand
                    this.LoadOnDemandModule(deviceId, module, this.DataManager.Modules.ToList());
                }
            }

            if (!isFirstDap && module.Category == IoCheckerModuleCategory.PowerSupplyAP)
            {
                isFirstDap = true;
            }
        }
    }

    private void ResolveGaps(IoCheckerModule module, int deviceId)
    {
        // Only modules treated as 788 get gap flags: ModuleIndex 0 gets a right gap, 2 and 19 get
        // left gaps. Flags are only set, never cleared here.
        if (deviceId == 788)
        {
            if (module.Module.ModuleIndex == 0)
            {
                module.IsRightGap = true;
            }

            if (module.Module.ModuleIndex == 2)
            {
                module.IsLeftGap = true;
            }

            if (module.Module.ModuleIndex == 19)
            {
                module.IsLeftGap = true;
            }
        }
    }

    /// <summary>
    /// Checks the available views.
    /// </summary>
    /// <returns>True if the views have to be reloaded</returns>
    private bool CheckAvailableViews()
    {
        int counter = 0;
        bool isViewChanged = false;

        // An empty view list always counts as changed, so a device whose modules all fail view
        // creation reloads on each call.
        if (this.ModuleViews.Count > 0)
        {
            if (this.DataManager.Modules.Count == this.ModuleViews.Count)
            {
                foreach (var module in this.ModuleViews)
                {
                    // Compared by reference and position, so the same modules in another order
                    // count as changed: views [A, B] against modules [B, A] gives true.
                    if (module.Module != this.DataManager.Modules[counter])
                    {
                        isViewChanged = true;
                    }

                    counter++;
                }
            }
            else
            {
                isViewChanged = true;
            }
        }
        else
        {
            isViewChanged = true;
        }

        var currentLanguage = this.languageManager.CurrentUICulture;

        // Only the language part counts: en-US to en-GB keeps the views, en to de rebuilds them.
        // The stored culture is updated here, so a language change is reported once.
        if (!this.currentLanguage.TwoLetterISOLanguageName.Equals(currentLanguage.TwoLetterISOLanguageName))
        {
            isViewChanged = true;
            this.currentLanguage = currentLanguage;
        }

        return isViewChanged;
    }

    private void LoadOnDemandModule(int deviceId, IoCheckerModule module, List<IoCheckerModule> modules)
    {
        // The creator gets the device ID chosen by the caller, which differs from
        // module.Device.DeviceID when LoadAllModules remapped 787 to 788.
        var moduleViewData = new ModuleViewCreatorData(deviceId, module, modules);

        IModuleView moduleView = this.moduleVisuals.CreateModuleView(moduleViewData);

        // A null view leaves the module without a wrapper, so it cannot be selected through
        // ModuleViews.
        if (moduleView != null)
        {
            this.currentModuleViews = new ModuleViewsViewModel(module, moduleView);
            this.ModuleViews.Add(this.currentModuleViews);
        }
    }

    private void UpdateOnDemandModule(object module)
    {
        // As in LoadModules, the full module list is passed only for one-module devices; other
        // devices get an empty list.
        List<IoCheckerModule> modules = new List<IoCheckerModule>();

        if (ExtraTreatment.OneModuleDevices.Contains(this.DataManager.Device.DeviceID))
        {
            modules = this.DataManager.Modules.ToList();
        }

        var checkerModule = module as IoCheckerModule;
        if (checkerModule != null)
        {
            // Set before the view is created, so the creator sees the flag for this module.
            checkerModule.ResetViewModels = true;
            var moduleViewData = new ModuleViewCreatorData(checkerModule.Device.DeviceID, checkerModule, modules);

            IModuleView moduleView = this.moduleVisuals.CreateModuleView(moduleViewData);

            if (moduleView != null)
            {
                // Matches by reference against the event's object; a module with no wrapper gets
                // no new view.
                ModuleViewsViewModel modulesView = this.ModuleViews.FirstOrDefault(p => p.Module == module);

                if (modulesView != null)
                {
                    modulesView.SelectedView = moduleView;
                }
            }
        }

        // Published in every case, also when the payload is not an IoCheckerModule or no view was
        // created.
        this.eventAggregator.GetEvent<UpdateModuleProtocolEvent>().Publish(module);
    }

    private void Initialize()
    {
        // The cast throws InvalidCastException if the data manager does not implement
        // INotifyPropertyChanged; the weak subscription lets this view model be collected while
        // the data manager lives.
        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)this.DataManager, "PropertyChanged", this.DataManager_PropertyChanged);
    }

    private void DataManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "AreModulesLoaded")
        {
            // Invoke blocks the notifying thread until the reload and selection finish on the
            // dispatcher thread.
            this.dispatcher.Invoke(() =>
            {
                // A change to false does nothing, so the existing views stay.
                if (this.DataManager.AreModulesLoaded)
                {
                    this.LoadModules();
                    this.Update();
                }
            });
        }

        if (e.PropertyName == "SelectedModule")
        {
            this.dispatcher.Invoke(this.Update);
        }
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    private void Update()
    {
        // With no views the current selection is left as it is.
        if (this.ModuleViews.Count > 0)
        {
            if (this.DataManager.SelectedModule != null)
            {
                // If SelectedModule has no wrapper this yields null and clears IsModuleSelected;
                // the fallback below then picks the first wrapper and writes its module back to
                // the data manager.
                this.SelectedViewModel = this.ModuleViews.FirstOrDefault(p => p.Module == this.DataManager.SelectedModule);
            }

            if (this.SelectedViewModel == null)
            {
                this.SelectedViewModel = this.ModuleViews.FirstOrDefault();
            }
        }
    }
    // Explicit Interface Methods (3) 

    /// <summary>
    /// Determines whether this instance is the navigation target.
    /// </summary>
    /// <param name="navigationContext">The navigation context.</param>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true makes Prism reuse this instance for every navigation request to the view.
        return true;
    }

    /// <summary>
    /// Called when [navigated from].
    /// </summary>
    /// <param name="navigationContext">The navigation context.</param>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Called when [navigated to].
    /// </summary>
    /// <param name="navigationContext">The navigation context.</param>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!this.areModulesLoaded)
        {
            // Keeps retrying the load until a load has seen the data manager report its modules as
            // loaded.
            this.LoadModules();
        }

        // Runs on each navigation, so the selection follows the data manager's current module.
        this.Update();
    } 
    #endregion Methods 
}
