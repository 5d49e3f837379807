/*
 * Wraps one configured module as a view model for the IO check. It mirrors the module's name,
 * state and selection for the UI, and keeps the module's GSDML-derived parameters, IO data and
 * value ranges in step with the chosen virtual submodule. The full constructor classifies the
 * module through a shared classifier, picks a virtual submodule, resolves channel ranges and
 * listens weakly to the state manager and the module. Changing SelectedVirtualSubmodule reloads
 * records and IO data from the GSDML manager, reclassifies, re-resolves ranges and publishes
 * UpdateModuleViewEvent. Connection changes from the state manager move OperationState between
 * Online and Offline, and module property changes rebuild the display name.
 */
using Dorroro.Domain;
using Dorroro.EventLogging;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.IoModuleRanges;
using IValueItemRange = Velteza.Gsdml.ValueItemRanges.Domain.IValueItemRange;
using IValueItemRangeValue = Velteza.Gsdml.ValueItemRanges.Domain.IValueItemRangeValue;
using ValueItemRange = Velteza.Gsdml.ValueItemRanges.Domain.ValueItemRange;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dorroro.Utilities;
using Dorroro.Utilities.SerializableCollections;
using Microsoft.Practices.Prism.Events;
using Prism.Ioc;
using Dorroro.Common.Interfaces;
using System.Linq;
using Dorroro.Gui.Common.ViewModels;
using System.Globalization;
using ModulesInterop.ModuleTemplates.CombinedModule.ViewModels;
using ModulesInterop.CategoryClassification.Factories;
using ModulesInterop.CategoryViewModels.Factories;
using ModulesInterop.CategoryClassification.Domain;
using ModulesInterop.CategoryViewModels.Domain;
using Dorroro.Gsdml.Extensions;
using System.Windows;
using Dorroro.Gsdml.Interfaces;
using Dorroro.Core.Gsdml;
using IGsdmlManager = Dorroro.Common.Interfaces.IGsdmlManager;
using ConfigurationRecord = Dorroro.Domain.Gsdml.ConfigurationRecord;
using IoData = Dorroro.Domain.Gsdml.IoData;
using Dorroro.Scanner.Infrastructure;

namespace ModulesInterop
{
    /// <summary>
    /// ViewModel for a module inside the IO tester
    /// </summary>
    public class IoCheckerModule : ViewModelBase
    {
        #region private members
        private IoCheckerModuleCategory category;

        private bool isTasterModeEnabled;

        private bool isSelected;

        private bool isDiagnostics;

        private IEventLogger eventLogger;

        private IIoCheckerStateManager stateManager;

        /// <summary>
        /// Module which contains parameters and is connected with this module
        /// It is gap module or data module
        /// </summary>
        private IModule parametersModule;

        private bool isParametersModuleAssigned;

        private bool isPossibleMatch;
        
        /// <summary>
        /// Prism event aggregator
        /// </summary>
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Unity Container
        /// </summary>
        private IContainerProvider container;

        /// <summary>
        /// Module category
        /// </summary>
        private IoCheckerModuleCategory viewModelCategory;

        #region channel gaps
        private bool isLeftGap;

        private bool isRightGap;

        #endregion channel gaps

        private readonly IDictionary<IoCheckerModuleCategory, CombinedModuleViewModel> combinedViewModels;

        private bool bfLedStatus;

        private bool sfLedStatus;

        private bool mtLedStatus;

        private VirtualSubmoduleItems selectedVirtualSubmodule;

        /// <summary>
        /// Each instance gets its own creator; ResolveModuleViewModel hands this view model to it.
        /// </summary>
        private IModuleViewModelCreator moduleViewModelCreator = new ModuleViewModelCreatorFactory().Create();

        /// <summary>
        /// Static, so one classifier serves every IoCheckerModule; ResolveCategory passes the whole
        /// instance to it.
        /// </summary>
        private static IModuleCategoryClassifier categoryClassifier = new ModuleCategoryClassifierFactory().Create();

        #region GSDML manager
        /// <summary>
        /// GSDML manager provides transformation of ref and access to export devices
        /// </summary>
        private readonly IGsdmlManager gsdmlManager;

        #endregion GSDML manager

        /// <summary>
        /// Per-channel directions rebuilt by ResolveIoDataParameters; every constructor starts it
        /// as an empty list.
        /// </summary>
        private List<IoTestModuleInOut> ioTypes;

        /// <summary>
        /// State of the module
        /// Online, Offline, NonIdentical...
        /// </summary>
        private ModuleState operationState;

        /// <summary>
        /// Communication solution, when <c>TRUE</c> module is expanded in CS tree with all feedback data
        /// </summary>
        private bool isExpanded;

        private bool isCollapsed;

        /// <summary>
        /// Communication solution, when <c>TRUE</c> fields matching button and feedback button on click will not work
        /// </summary>
        private bool isMatchDisabled;

        /// <summary>
        /// <c>TRUE</c> means module is disabled
        /// </summary>
        private bool isDisabled;

        /// <summary>
        /// Cache for the parsed ident number; 0 means not parsed yet, so the getter keeps retrying
        /// while it stays 0.
        /// </summary>
        private uint moduleIdentNumber;

        private bool isInFailSafeGroup;

        private bool resetViewModels;

        private bool isHead;

        /// <summary>
        /// Last built display name; the ModuleName getter rebuilds it on every read anyway.
        /// </summary>
        private string moduleName;
        #endregion private members

        #region events

        /// <summary>
        /// Raised by RemoveAllHandlers with this instance as sender and null event args, so
        /// subscribers can detach from it.
        /// </summary>
        public event EventHandler RemoveHandlers;
        #endregion events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IoCheckerModule"/> class.
        /// </summary>
        /// <param name="module">The module.</param>
        public IoCheckerModule(IDevice device, IModule module, bool isHead, IGsdmlValueItemRangeManager gsdmlValueItemRangeManager, IIoCheckerStateManager stateManager, IEventLogger eventLogger,
                               IEventAggregator eventAggregator, IContainerProvider container, IGsdmlManager gsdmlManager, IIoTestModuleSettings ioTestModuleSettings, ITopologyManager topologyManager)
        {
            // Parameter ranges come assigned by the range manager; the older RangeParser stays unset.
            GsdmlValueItemRangeManager = gsdmlValueItemRangeManager;
            IoTestModuleSettings = ioTestModuleSettings;
            TopologyManager = topologyManager;
            this.gsdmlManager = gsdmlManager;
            StateManager = stateManager;
            Module = module;
            Device = device;
            EventLogger = eventLogger;
            EventAggregator = eventAggregator;
            Container = container;
            // Every module view model starts Offline; StateManager_PropertyChanged moves it to
            // Online once the connection comes up during the check.
            OperationState = ModuleState.Offline;
            IOTypes = new List<IoTestModuleInOut>();

            IsHead = isHead;
            // Classification runs only after the dependencies and IsHead are set, because the
            // shared classifier receives the whole instance.
            ResolveCategory();

            // The module's own selection is preferred, else the first offered virtual submodule,
            // else null. The previous selection is null here, so the setter always calls
            // UpdateModuleParameters. That method reloads data only when this choice differs from
            // the module's stored one, e.g. when the module had no selection and the first item is
            // picked. The reload uses Device, gsdmlManager and the event aggregator, which are all
            // set above.
            SelectedVirtualSubmodule = module.SelectedVirtualSubmoduleItem ?? module.VirtualSubmoduleItems.FirstOrDefault();

            // Runs again after the possible reload, so ranges are also resolved when
            // UpdateModuleParameters returned early.
            ResolveRanges();

            // Base-unit marking comes after the possible reload above, so Records.Clear in
            // UpdateModuleParameters does not wipe these marks during construction.
            if (Module.HasWhiteBaseUnit)
            {
                SetWhiteBaseUnitParameter();
            }

            // Weak subscription: the state manager does not keep this view model alive, so no
            // explicit unsubscribe is needed for it to be collected.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(StateManager, "PropertyChanged", StateManager_PropertyChanged);
            combinedViewModels = new Dictionary<IoCheckerModuleCategory, CombinedModuleViewModel>();

            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(Module, "PropertyChanged",
                ModulePropertyChanged);
            // Module property changes reach ModulePropertyChanged through a weak handler, so a
            // module that outlives this view model does not keep it alive.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Module, "PropertyChanged",
                ModulePropertyChanged);

            ModuleName = UpdateModuleName();
        }

        /// <summary>
        /// Constructor for plugged module in slot
        /// </summary>
        /// <param name="module">Empty module</param>
        public IoCheckerModule(IDevice device, IModule module, IIoCheckerStateManager stateManager, IEventAggregator eventAggregator, IContainerProvider container, IIoTestModuleSettings ioTestModuleSettings, ITopologyManager topologyManager)
        {
            IoTestModuleSettings = ioTestModuleSettings;
            TopologyManager = topologyManager;
            Device = device;
            Module = module;
            StateManager = stateManager;
            
            EventAggregator = eventAggregator;
            Container = container;
            OperationState = ModuleState.Offline;
            // With category Empty, ResolveRanges, ResolveRange and IsTerminator skip their work
            // for this module, so no ranges are resolved here.
            Category = IoCheckerModuleCategory.Empty;
            SelectedVirtualSubmodule = module.SelectedVirtualSubmoduleItem ?? module.VirtualSubmoduleItems.FirstOrDefault();

            // Only this and the full constructor follow the state manager, so only those instances
            // change OperationState on connection events.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(StateManager, "PropertyChanged", StateManager_PropertyChanged);
            IOTypes = new List<IoTestModuleInOut>();

            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(Module, "PropertyChanged",
                ModulePropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Module, "PropertyChanged",
                ModulePropertyChanged);

            ModuleName = UpdateModuleName();
        }

        /// <summary>
        /// Constructor for plugged module in slot
        /// </summary>
        /// <param name="module">Empty module</param>
        public IoCheckerModule(IModule module, IEventAggregator eventAggregator, IContainerProvider container, IIoTestModuleSettings ioTestModuleSettings, ITopologyManager topologyManager)
        {
            IoTestModuleSettings = ioTestModuleSettings;
            TopologyManager = topologyManager;
            Module = module;
            EventAggregator = eventAggregator;
            Container = container;
            // Without a state manager this variant never subscribes to connection changes, so
            // OperationState stays Offline unless it is set from outside.
            OperationState = ModuleState.Offline;
            IOTypes = new List<IoTestModuleInOut>();

            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(Module, "PropertyChanged",
                ModulePropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Module, "PropertyChanged",
                ModulePropertyChanged);

            // The name is built from Module alone, so it needs no device.
            ModuleName = UpdateModuleName();
        }
        #endregion Constructors

        #region public properties
        /// <summary>
        /// Gets or sets a value indicating whether this instance is head.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is head; otherwise, <c>false</c>.
        /// </value>
        public bool IsHead
        {
            get { return isHead; }
            set
            {
                isHead = value;
                OnPropertyChanged("IsHead");
            }
        }

        /// <summary>
        /// ResolveIoDataParameters replaces the list instead of mutating it, so the change
        /// notification fires on each rebuild.
        /// </summary>
        public List<IoTestModuleInOut> IOTypes
        {
            get { return ioTypes; }
            set
            {
                ioTypes = value;
                OnPropertyChanged("IOTypes");
            }
        }

        /// <summary>
        /// Derived flag: the ParametersModule setter writes it as ParametersModule != null.
        /// </summary>
        public bool IsParametersModuleAssigned
        {
            get { return isParametersModuleAssigned; }
            set
            {
                isParametersModuleAssigned = value;
                OnPropertyChanged("IsParametersModuleAssigned");
            }
        }

        /// <summary>
        /// Gets or sets the state of the module.
        /// Online, Offline...
        /// </summary>
        /// <value>The state of the module.</value>
        public ModuleState OperationState
        {
            get
            {
                return operationState;
            }

            // No equality check: assigning the same state again still raises PropertyChanged.
            set
            {
                operationState = value;
                OnPropertyChanged("OperationState");
            }
        }

        #region gaps
        public bool IsLeftGap
        {
            get { return isLeftGap; }
            set
            {
                isLeftGap = value;
                OnPropertyChanged("IsLeftGap");
            }
        }

        public bool IsRightGap
        {
            get { return isRightGap; }
            set
            {
                isRightGap = value;
                OnPropertyChanged("IsRightGap");
            }
        }
        #endregion gaps

        public bool IsPossibleMatch
        {
            get
            {
                return isPossibleMatch;
            }

            set
            {
                isPossibleMatch = value;
                OnPropertyChanged("IsPossibleMatch");
            }
        }

        public bool IsMatchDisabled
        {
            get { return isMatchDisabled; }
            set
            {
                isMatchDisabled = value;
                OnPropertyChanged("IsMatchDisabled");
            }
        }

        public bool IsDisabled
        {
            get { return isDisabled; }
            set
            {
                isDisabled = value;
                OnPropertyChanged("IsDisabled");
            }
        }

        /// <summary>
        /// A module that stays disabled whenever the IO check starts, whatever the fail-safe setting.
        /// </summary>
        public bool IsForeverDisabled { get; set; }

        /// <summary>
        /// The position of a CPU's mode switch (a <c>CpuSwitchStateEnum</c> value of the OMS stack)
        /// while the OMS IO check runs.
        /// </summary>
        public int CpuSwitchState
        {
            get { return cpuSwitchState; }
            set
            {
                cpuSwitchState = value;
                OnPropertyChanged("CpuSwitchState");
            }
        }

        private int cpuSwitchState;

        public IModule ParametersModule
        {
            get
            {
                return parametersModule;
            }

            set
            {
                parametersModule = value;
                // Recomputed on every assignment, so setting ParametersModule to null also clears
                // the flag.
                IsParametersModuleAssigned = parametersModule != null;
                OnPropertyChanged("ParametersModule");
            }
        }

        /// <summary>
        /// Gets or sets the module category.
        /// </summary>
        /// <value>The category.</value>
        public IoCheckerModuleCategory Category
        {
            get { return category; }
            set
            {
                category = value;
                OnPropertyChanged("Category");
            }
        }

        public IIoCheckerStateManager StateManager
        {
            get
            {
                return stateManager;
            }

            set
            {
                stateManager = value;
                OnPropertyChanged("StateManager");
            }
        }

        public IEventAggregator EventAggregator
        {
            get
            {
                return eventAggregator;
            }

            set
            {
                eventAggregator = value;
                OnPropertyChanged("EventAggregator");
            }
        }

        public IContainerProvider Container
        {
            get { return container; }
            set
            {
                container = value;
                OnPropertyChanged("Container");
            }
        }

        public bool IsTasterModeEnabled
        {
            get { return isTasterModeEnabled; }
            set
            {
                isTasterModeEnabled = value;
                OnPropertyChanged("IsTasterModeEnabled");
            }
        }

        public VirtualSubmoduleItems SelectedVirtualSubmodule
        {
            get
            {
                return selectedVirtualSubmodule;
            }

            set
            {
                // Captured before the field changes so the old and new ids can be compared.
                var prevSelectedVirtualSubmodule = SelectedVirtualSubmodule;

                selectedVirtualSubmodule = value;

                // update appropriate gsdml item
                if (prevSelectedVirtualSubmodule == null || selectedVirtualSubmodule != null && prevSelectedVirtualSubmodule.Id != selectedVirtualSubmodule.Id)
                {
                    // && binds tighter than ||, so the reload runs when there was no previous
                    // selection, or when the new one is non-null with a different Id. Setting null
                    // after a selection, or an item with the same Id, skips it. Example: Id "A"
                    // then "B" reloads; "A" then "A" does not.
                    UpdateModuleParameters();
                }

                // Raised whether or not a reload happened.
                OnPropertyChanged("SelectedVirtualSubmodule");
            }
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <value>The module.</value>
        public IModule Module { get; set; }

        public IDevice Device { get; set; }

        /// <summary>
        /// Gates the range and direction logic: ResolveRange and SetAllowedTemperatureUnits do
        /// nothing while it is null.
        /// </summary>
        public RangeParser RangeParser { get; private set; }

        public IGsdmlValueItemRangeManager GsdmlValueItemRangeManager { get; private set; }

        public IIoTestModuleSettings IoTestModuleSettings { get; private set; }

        public ITopologyManager TopologyManager { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                // Selecting expands the node unless it is collapsed. While IsCollapsed is true,
                // any assignment, true or false, only clears IsCollapsed and leaves IsExpanded
                // alone. Deselecting never collapses. Example: collapsed, then select gives
                // IsCollapsed false with IsExpanded unchanged; selecting again sets IsExpanded
                // true.
                if (!IsCollapsed)
                {
                    if (isSelected && !IsExpanded)
                    {
                        IsExpanded = true;
                    }
                }
                else
                {
                    IsCollapsed = false;
                }

                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is collapsed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is collapsed; otherwise, <c>false</c>.
        /// </value>
        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set
            {
                isCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }

        public bool IsDiagnostics
        {
            get { return isDiagnostics; }
            set
            {
                isDiagnostics = value;
                OnPropertyChanged("IsDiagnostics");
            }
        }

        public IEventLogger EventLogger
        {
            get { return eventLogger; }
            set
            {
                eventLogger = value;
                OnPropertyChanged("EventLogger");
            }
        }

        /// <summary>
        /// When user toggle the mode of the module, created views in the category should be removed and rebuild - appropriate for actual mode
        /// </summary>
        /// <summary>
        /// Set by the parameter view while the module is selected there.
        /// </summary>
        public Action UpdateParameters { get; set; }

        /// <summary>
        /// The useable module chosen in the parameter view; it is the module's own choice.
        /// </summary>
        public Velteza.Gsdml.Domain.Interfaces.IGsdmlModule SelectedUseableModule
        {
            get { return Module.SelectedUseableModule; }
            // Reads and writes go straight to Module, so this view model holds no separate copy.
            set { Module.SelectedUseableModule = value; OnPropertyChanged("SelectedUseableModule"); }
        }

        /// <summary>
        /// The useable submodule chosen in the parameter view, or EmptySubmodule.
        /// </summary>
        public UseableSubmoduleItem SelectedUseableSubmodule { get; set; }

        /// <summary>
        /// The first entry of the useable submodules offered in the parameter view: no submodule.
        /// </summary>
        public UseableSubmoduleItem EmptySubmodule { get; } = new UseableSubmoduleItem { Submodule = new GsdmlSubmodule() };

        /// <summary>
        /// Request flag used by ResolveModuleViewModel, which reads it before building a view model
        /// and clears it afterwards.
        /// </summary>
        public bool ResetViewModels
        {
            get { return resetViewModels; }
            set
            {
                resetViewModels = value;
                OnPropertyChanged("ResetViewModels");
            }
        }

        public bool IsTerminator
        {
            get
            {
                // Only classified modules with GSDML data qualify. Such a module counts as a
                // terminator when no submodule has any input or output item. This also holds when
                // Submodules is empty, because All returns true for an empty sequence.
                if (Category != IoCheckerModuleCategory.Empty && Module.IsGSDMLAvailable)
                {
                    return Module.Submodules.All(p => p.IoDataInfo.Input.Count == 0 && p.IoDataInfo.Output.Count == 0);
                }

                return false;
            }
        }

        public uint ModuleIdentNumber
        {
            get
            {
                // Skips the first two characters and parses the rest as hex, so "0x00000123" gives
                // 0x123 = 291. Strings of two characters or fewer are never parsed.
                if (moduleIdentNumber == 0 && !string.IsNullOrEmpty(Module.ModuleIdentNumber) && Module.ModuleIdentNumber.Length > 2)
                {
                    // On failure TryParse writes 0, so an unparsable value yields 0 and is parsed
                    // again on every read; the same happens for a value that parses to 0.
                    uint.TryParse(
                        Module.ModuleIdentNumber.Substring(2),
                        NumberStyles.HexNumber,
                        CultureInfo.CurrentCulture,
                        out moduleIdentNumber);
                }

                return moduleIdentNumber;
            }
        }

        public bool IsInFailSafeGroup
        {
            get
            {
                return isInFailSafeGroup;
            }

            set
            {
                isInFailSafeGroup = value;
                OnPropertyChanged("IsInFailSafeGroup");
            }
        }

        public string ModuleName
        {
            get
            {
                // The getter ignores the stored value and rebuilds the name from Module. The
                // setter only stores and notifies, and that notification makes bindings call the
                // getter again.
                moduleName = UpdateModuleName();
                return moduleName;
            }

            set
            {
                moduleName = value;
                OnPropertyChanged("ModuleName");
            }
        }
        #endregion public properties

        #region public methods
        public void RemoveAllHandlers()
        {
            // With no subscribers nothing happens.
            if (RemoveHandlers != null)
            {
                RemoveHandlers(this, null);
            }
        }

        /// <summary>
        /// Creates module view model based on its category
        /// </summary>
        /// <returns>
        /// Module view model.
        /// </returns>
        public IModuleViewModel ResolveModuleViewModel()
        {
            // The reset flag is captured before the creator runs and cleared after it, so a single
            // call consumes one reset request.
            var isRebuilt = ResetViewModels;
            var moduleViewModel = moduleViewModelCreator.Create(this);
            ResetViewModels = false;

            // A rebuilt view model has new channel view models, which the parameter view links
            // its channel parameters to again.
            if (isRebuilt)
            {
                // Null-conditional: nothing runs when no callback has been set.
                UpdateParameters?.Invoke();
            }

            return moduleViewModel;
        }
        #endregion public methods

        #region private methods

        private void ResolveCategory()
        {
            // The constructor and UpdateModuleParameters call this before ResolveRanges, which
            // depends on Category.
            categoryClassifier.Classify(this);
        }

        public void ResolveRanges()
        {
            // Modules of category Empty get no ranges.
            if (Category != IoCheckerModuleCategory.Empty)
            {
                // For each submodule, inputs are handled before outputs. Each item goes through
                // ResolveRange, which rebuilds IOTypes each time, so a module with N data items
                // rebuilds them N times.
                foreach (var submodule in Module.Submodules)
                {
                    foreach (var item in submodule.IoDataInfo.Input)
                    {
                        ResolveRange(item);
                    }

                    foreach (var item in submodule.IoDataInfo.Output)
                    {
                        ResolveRange(item);
                    }
                }
            }
        }

        private void ResolveRange(DataItem dataItem)
        {
            if (Category != IoCheckerModuleCategory.Empty)
            {
                IValueItemRange range = null;
                var ioModuleRange = new ValueItemRange();
                ParameterAssignment parameterAssignment;
                // range stays null until a channel parameter selects one; int.MinValue marks that
                // no temperature unit parameter was found.
                var temperatureUnitIndex = int.MinValue;
                // Without a RangeParser nothing changes: the item keeps its current Range and
                // IOTypes is not rebuilt.
                if (RangeParser != null)
                {
                    // First path: the item's TextId has a parameter assignment, so its range
                    // depends on the module's current parameter values.
                    if (RangeParser.ParameterAssignments != null && RangeParser.ParameterAssignments.TryGetValue(dataItem.TextId, out parameterAssignment))
                    {
                        // find dip switches settings in Parameters of module
                        foreach (var record in Module.ConfigurationRecords.Records)
                        {
                            foreach (var parameter in record.Parameters)
                            {
                                if (parameterAssignment.Channels.Contains(parameter.TextId))
                                {
                                    // A channel parameter's value is the option id that selects
                                    // the range, e.g. value 2 picks Ranges[2]. TryGetValue writes
                                    // null when the id is missing, so with several matching
                                    // parameters the last one that has Ranges decides.
                                    // Convert.ToInt32 throws when the value cannot be read as an
                                    // Int32.
                                    var optId = Convert.ToInt32(parameter.Value);
                                    if (parameter.Ranges != null)
                                    {
                                        parameter.Ranges.TryGetValue(optId, out range);
                                    }
                                }

                                // With several temperature unit parameters, the last one scanned
                                // sets the index.
                                if (parameterAssignment.TemperatureUnits.Contains(parameter.TextId))
                                {
                                    temperatureUnitIndex = Convert.ToInt32(parameter.Value);
                                }
                            }
                        }

                        // When no range was found, the item's existing Range is left as it was.
                        if (range != null)
                        {
                            ioModuleRange.RangeValues = range.RangeValues;
                            ioModuleRange.RangeID = range.RangeID;
                            // SelectedRange is set only when a temperature unit parameter was
                            // found; otherwise it keeps the new ValueItemRange's default.
                            if (temperatureUnitIndex != int.MinValue)
                            {
                                ioModuleRange.SelectedRange = temperatureUnitIndex;
                            }

                            // A new ValueItemRange is built on each call, so data items never
                            // share one range object.
                            dataItem.Range = ioModuleRange;
                        }
                    }
                    else
                    {
                        // Second path: there is no assignment, so a fixed range is looked up by
                        // TextId alone.
                        Range rangeValues;
                        if (RangeParser.Ranges != null && RangeParser.Ranges.TryGetValue(dataItem.TextId, out rangeValues))
                        {
                            // ToDictionary builds a new dictionary, casting each value to
                            // IValueItemRangeValue as the range interface requires.
                            ioModuleRange.RangeValues = rangeValues.RangeValues.ToDictionary(p => p.Key, p => (IValueItemRangeValue)p.Value);
                            ioModuleRange.RangeID = rangeValues.RangeID;
                            dataItem.Range = ioModuleRange;
                        }
                    }

                    // IOTypes are recomputed after each item. This is also reached when
                    // ParameterAssignments is null; then no directions are configured.
                    ResolveIoDataParameters();
                }
            }
        }

        private void ResolveIoDataParameters()
        {
            // Builds a fresh list instead of editing IOTypes, and swaps it in only when it has
            // entries, so an empty result keeps the previous IOTypes.
            ParameterAssignment assignment = null;
            var tempList = new List<IoTestModuleInOut>();
            // Directions come only from the assignment stored under the "DIO Modules" key; without
            // it, only the ident-number rule below can add entries.
            if (RangeParser.ParameterAssignments != null && RangeParser.ParameterAssignments.TryGetValue("DIO Modules", out assignment))
            {
                foreach (var record in Module.ConfigurationRecords.Records)
                {
                    foreach (var parameter in record.Parameters)
                    {
                        if (assignment.Channels.Contains(parameter.TextId))
                        {
                            // Value 0 means In and any other value means Out, taken in record and
                            // parameter order. Example: channel values 0, 1, 0 give [In, Out, In].
                            var direction =
                                (IoTestModuleInOut)
                                (Convert.ToInt32(parameter.Value) == 0 ? IoTestModuleInOut.In : IoTestModuleInOut.Out);
                            tempList.Add(direction);
                        }
                    }
                }
            }

            // Modules whose ident number is on either ExtraTreatment list get four Out entries
            // after the configured ones. [In, Out, In] becomes [In, Out, In, Out, Out, Out, Out],
            // and with no configured channels the list is four Out entries.
            if (ExtraTreatment.HalfDioModuleIdentNumbers.Contains(ModuleIdentNumber) ||
                ExtraTreatment.Et200pro4DIO4DOModuleIdentNumbers.Contains(ModuleIdentNumber))
            {
                for (var i = 0; i < 4; i++)
                {
                    tempList.Add(IoTestModuleInOut.Out);
                }
            }

            if (tempList.Any())
            {
                IOTypes = tempList;
            }
        }

        private void SetWhiteBaseUnitParameter()
        {
            // mark BaseUnit
            foreach (var record in Module.ConfigurationRecords.Records)
            {
                foreach (var parameter in record.Parameters)
                {
                    // string.Contains is an ordinal, case-sensitive substring test, so every
                    // parameter whose target contains "BaseUnit" is set, with the value stored as
                    // an Int64 1.
                    if (parameter.ValueItemTarget.Contains("BaseUnit"))
                    {
                        parameter.Value = Convert.ToInt64(1);
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for a changed channel parameter: it narrows the temperature unit choices to
        /// the units that the newly selected range supports. Nothing happens without RangeParser
        /// assignments.
        /// </summary>
        public void SetAllowedTemperatureUnits(ModuleParameter changedParameter)
        {
            if (RangeParser != null && RangeParser.ParameterAssignments != null)
            {
                ModuleParameter temperatureParameter = null;

                var isAssigned = false;

                IValueItemRange range = null;
                if (changedParameter.Ranges != null)
                {
                    // The new value selects the range as in ResolveRange. If the parameter has no
                    // Ranges or no entry for that value, range stays null and the temperature
                    // parameter is left untouched, keeping any earlier limit.
                    var opt = Convert.ToInt32(changedParameter.Value);
                    changedParameter.Ranges.TryGetValue(opt, out range);
                }

                // Uses the first assignment, in the dictionary's enumeration order, that lists
                // this parameter as a channel; any later assignments listing it are ignored.
                var assignment = RangeParser.ParameterAssignments.Values.FirstOrDefault(p => p.Channels.Contains(changedParameter.TextId));

                if (assignment != null && range != null)
                {
                    // find temperature unit parameter
                    foreach (var record in Module.ConfigurationRecords.Records)
                    {
                        foreach (var parameter in record.Parameters)
                        {
                            // isAssigned keeps the first matching temperature unit parameter
                            // across all records, whereas ResolveRange reads the last one.
                            if (!isAssigned && assignment.TemperatureUnits.Contains(parameter.TextId))
                            {
                                temperatureParameter = parameter;
                                isAssigned = true;
                            }
                        }
                    }

                    if (temperatureParameter != null)
                    {
                        SetAllowedTemperatureValues(temperatureParameter, range);
                    }
                }
            }
        }

        private void SetAllowedTemperatureValues(ModuleParameter temperatureParameter, IValueItemRange range)
        {
            var limitedValues = new SerializableDictionary<string, string>();
            // Keeps the allowed entries whose value, read as an int, is a key of the range.
            // Example: allowed {A:"0", B:"1", C:"2"} and range keys {0, 2} give {A:"0", C:"2"}.
            // Convert.ToInt32 throws when an allowed value is not numeric text.
            foreach (var allowedValue in temperatureParameter.AllowedValues)
            {
                var rangeId = Convert.ToInt32(allowedValue.Value);
                if (range.RangeValues.Keys.Contains(rangeId))
                {
                    limitedValues.Add(allowedValue.Key, allowedValue.Value);
                }
            }

            // No remaining unit turns the limit off, so the full list is shown. One or more
            // matches apply the limit.
            if (limitedValues.Count != 0)
            {
                temperatureParameter.LimitedAllowedValues = limitedValues;
                temperatureParameter.HasLimitedAllowedValues = true;

                // The current value is replaced by the first limited entry only when it is not
                // among the limited values. A value inside the limit is left unchanged.
                if (!temperatureParameter.LimitedAllowedValues.Where(p => p.Value == temperatureParameter.Value.ToString()).Any())
                {
                    // The test compares against Value.ToString(), so a numeric 1 matches the text
                    // "1". The replacement written back is the string value of the first limited
                    // entry enumerated.
                    temperatureParameter.Value = temperatureParameter.LimitedAllowedValues.FirstOrDefault().Value;
                }
            }
            else
            {
                temperatureParameter.HasLimitedAllowedValues = false;
            }
        }

        private void UpdateModuleParameters()
        {
            // Reloads only when the selection differs from the module's stored one, so assigning
            // the item the module already holds does nothing.
            if (SelectedVirtualSubmodule != null && Module.SelectedVirtualSubmoduleItem != SelectedVirtualSubmodule)
            {
                Module.SelectedVirtualSubmoduleItem = SelectedVirtualSubmodule;
                // IsModuleTypeSelected stays false while records and IO data are rebuilt, and is
                // set true after UpdateBasicModuleInfoFromGsdml.
                Module.IsModuleTypeSelected = false;
                Module.OrderNumber = SelectedVirtualSubmodule.OrderNumber;

                var manufacturerId = Device.ManufacturerIDString;
                var deviceId = Device.DeviceIDString;
                var moduleId = Module.ModuleIdentNumber.ParseModuleIdentNumber();

                // Existing records, and any values set on them, are dropped before the lookup; a
                // submodule whose lookup returns null adds no records.
                Module.ConfigurationRecords.Records.Clear();

                foreach (var submodule in Module.Submodules)
                {
                    // order of submodules for the module is changed in xml data bank so the submodule has order number of virtual submodule
                    var virtualsubmoduleId = Module.Submodules.Count > 1 ? string.Empty : SelectedVirtualSubmodule.Id;
                    // With one submodule the lookup is narrowed by the virtual submodule id; with
                    // more, an empty id is passed and the lookup goes by ident numbers and order
                    // number.
                    var parameters = gsdmlManager.GetModuleParameters((ushort)Device.ManufacturerID, (ushort)Device.DeviceID, moduleId, (uint)submodule.SubmoduleIdentNumber, Module.OrderNumber, virtualsubmoduleId);

                    // IO data is replaced only for submodules whose parameters were found; the
                    // others keep their previous IoDataInfo.
                    if (parameters != null)
                    {
                        foreach (var record in parameters.Records)
                        {
                            Module.ConfigurationRecords.Records.Add((ConfigurationRecord)record);
                        }

                        var submoduleId = "0x" + submodule.SubmoduleIdentNumber.ToString("X8");
                        submodule.IoDataInfo = (IoData)gsdmlManager.GetModuleIOData((ushort)Device.ManufacturerID, (ushort)Device.DeviceID, moduleId, (uint)submodule.SubmoduleIdentNumber, Module.OrderNumber, virtualsubmoduleId);
                        // A head module (index 0) stops after the first submodule that returned
                        // parameters, so later submodules add no records and keep their old IO
                        // data.
                        if (Module.ModuleIndex == 0)
                        {
                            break;
                        }
                    }
                }

                // No head-module order number is passed, so the lookup goes by ident numbers alone.
                Module.UpdateBasicModuleInfoFromGsdml((ushort)Device.ManufacturerID, (ushort)Device.DeviceID, gsdmlManager, string.Empty);
                Module.IsModuleTypeSelected = true;

                // IsHead is re-derived from the index, then the module is reclassified and its
                // ranges are re-resolved against the new IO data before listeners are told.
                IsHead = Module.ModuleIndex == 0;
                ResolveCategory();
                ResolveRanges();

                // Listeners receive this view model as payload, and only after all data is
                // rebuilt.
                eventAggregator.GetEvent<UpdateModuleViewEvent>().Publish(this);
            }
        }

        private void StateManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only on IsAREstablished changes while the state is IOChecking; other properties
            // or states leave OperationState alone.
            if (e.PropertyName == "IsAREstablished" && StateManager.State == IOCheckState.IOChecking)
            {
                if (StateManager.IsAREstablished)
                {
                    // A parametrization fault survives the connection coming up, but losing the
                    // connection always sets Offline, which replaces the fault.
                    if (OperationState != ModuleState.ParametrizationFault)
                    {
                        OperationState = ModuleState.Online;
                    }
                }
                else
                {
                    OperationState = ModuleState.Offline;
                }
            }
        }

        private void ModulePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the four properties that feed the display name trigger a rebuild; the setter
            // then raises ModuleName so bindings refresh.
            if (e.PropertyName == "ModuleIndex" || e.PropertyName == "ModuleName" || e.PropertyName == "OrderNumber" ||
                e.PropertyName == "SerialNumber")
            {
                ModuleName = UpdateModuleName();
            }
        }

        private string UpdateModuleName()
        {
            var moduleName = string.Empty;
            // Without a module the name is empty.
            if (Module != null)
            {
                // Base text is index and name, e.g. "3 - Module A".
                moduleName = Module.ModuleIndex + " - " + Module.ModuleName;


                // Null characters are removed before the emptiness test, so a field made only of
                // them counts as missing. Trimming happens after the test, so a whitespace-only
                // value still selects a format and is passed in empty.
                var orderNumber = !string.IsNullOrEmpty(Module.OrderNumber) ? Module.OrderNumber.Replace("\0", string.Empty) : string.Empty;
                var serialNumber = !string.IsNullOrEmpty(Module.SerialNumber) ? Module.SerialNumber.Replace("\0", string.Empty) : string.Empty;

                // Both numbers select the long resource format, one of them selects the short
                // format, and neither leaves the base text. Example: index 3, order "ABC-1\0\0"
                // and no serial give the short format with "3 - …" and "ABC-1".
                if (!string.IsNullOrEmpty(orderNumber))
                {
                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        moduleName = string.Format(Properties.Resources.Msg_ModuleInterop_ViewModels_ModuleNameLong, moduleName, orderNumber.Trim(), serialNumber.Trim());
                    }
                    else
                    {
                        moduleName = string.Format(Properties.Resources.Msg_ModuleInterop_ViewModels_ModuleNameShort, moduleName, orderNumber.Trim());
                    }
                }
                else if (!string.IsNullOrEmpty(serialNumber))
                {
                    moduleName = string.Format(Properties.Resources.Msg_ModuleInterop_ViewModels_ModuleNameShort, moduleName, serialNumber.Trim());
                }
            }

            return moduleName;
        }
        #endregion private methods
    }
}
