/*
 * Shows the parameters of the module that the data manager has selected, as rows of a WPF data
 * grid. When the data manager raises SelectedModule, the lists of virtual submodules, usable
 * modules and usable submodules are rebuilt on the UI thread. The rows themselves are built on a
 * background task chained onto the previous build, and a generation counter lets an outdated build
 * drop its rows. Before the rows appear, channel parameters are linked to channel view models and
 * a protocol update event is published. Save and load go through file dialogs, reached both as
 * commands and as aggregator events.
 */
namespace Dorroro.IoCheckerControls.ViewModels
{
    using ModulesInterop;
    using Prism.Events;
    using Dorroro.Common;
    using Dorroro.Common.Interfaces;
    using Dorroro.Common.Logging;
    using Dorroro.Domain;
    using Dorroro.Domain.Gsdml;
    using Dorroro.Gui.Common.Events.IOCheck;
    using Dorroro.IoCheckerControls.Properties;
    using Dorroro.IoCheckerControls.ViewModels.Parameters;
    using Velteza.Gsdml.Domain.Interfaces;
    using Velteza.Gsdml.ValueItemRanges;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Utils;
    using Velteza.Services.IO;
    using Velteza.UI.Common.Commands;
    using Velteza.UI.Common.Services;
    using Velteza.UI.Common.Services.Events;
    using Velteza.Common.ViewModels;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Threading;
    using System.Threading;
    using System.Threading.Tasks;
    using Velteza.Common.Extensions;
    using System.Collections.Generic;

    public class ParameterControlViewModel : ViewModelBase
    {
        private RelayPrmCommand<object> saveCommand;
        private RelayPrmCommand<object> loadCommand;
        private IoCheckerModule selectedModule;

        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        private IIoCheckerStateManager stateManager;
        private IIoCheckDataManager dataManager;
        private readonly Dispatcher dispatcher;
        private readonly IDialogService dialogService;
        private readonly IGsdmlManager gsdmlManager;
        private readonly ParameterAllowedValuesAssigner parameterAssigner;
        private readonly ParameterViewModelBuilder parameterBuilder;
        /// <summary>
        /// Guards the rows of Parameters. WPF takes it through EnableCollectionSynchronization, and
        /// each place in this class that reads or changes those rows takes it too.
        /// </summary>
        private readonly object parametersLock = new object();
        /// <summary>
        /// Serializes stopping and scheduling builds, so two refreshes cannot both chain onto
        /// previousRefreshTask at the same time.
        /// </summary>
        private readonly object refreshLock = new object();
        /// <summary>
        /// Guards only the isParameterUpdate flag, not the linking work itself.
        /// </summary>
        private readonly object parameterUpdateLock = new object();

        private readonly ParameterUpdater parameterUpdater;

        private object selectedParameter;
        private ObservableCollection<IParameterDataGridViewModel> parameters;
        /// <summary>
        /// Counts calls to ClearParameters; once it passes 10, a forced collection runs and the
        /// count goes back to zero.
        /// </summary>
        private int reselectionCounter;
        private Dorroro.Domain.Gsdml.VirtualSubmoduleItems selectedVirtualSubmodule;
        private ObservableCollection<VirtualSubmoduleItems> virtualSubmoduleItems;
        private DataGridLength parameterValueWidth;
        private DataGridLength parameterHeaderWidth;
        /// <summary>
        /// While true, the three selection setters only store their value: they neither write it
        /// back into SelectedModule nor start another refresh.
        /// </summary>
        private bool isInternalUpdate;
        private DataGridLength channelParameterValueWidth;
        /// <summary>
        /// Tail of the chain of builds. Each new build is a continuation of it, so builds run one
        /// after another and never side by side.
        /// </summary>
        private Task previousRefreshTask;
        /// <summary>
        /// True while the channel linking runs; a second call made during that time returns at once
        /// and is not queued.
        /// </summary>
        private bool isParameterUpdate;
        /// <summary>
        /// Bumped by every StopRefreshTask. A build remembers the value from when it was scheduled
        /// and gives up as soon as the value differs.
        /// </summary>
        private int refreshGeneration;
        private ObservableCollection<IGsdmlModule> useableModules;
        private ObservableCollection<UseableSubmoduleItem> useableSubmodules;
        private IGsdmlModule selectedUseableModule;
        private UseableSubmoduleItem selectedUseableSubmodule;

        public ParameterControlViewModel(
            IIoCheckDataManager dataManager,
            IIoCheckerStateManager ioCheckerStateManager,
            IEventAggregator eventAggregator,
            IMessageBoxService messageBoxService,
            IDialogService dialogService,
            IGsdmlManager gsdmlManager,
            IGsdmlValueItemRangeManager gsdmlValueItemRangeManager,
            ITopologyManager topologyManager)
        {
            // This is the dispatcher of the thread that constructs the object.
            // DataManager_PropertyChanged and UpdateParameterChannels marshal their work to that
            // thread through it.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.eventAggregator = eventAggregator;
            this.messageBoxService = messageBoxService;
            this.StateManager = ioCheckerStateManager;
            this.DataManager = dataManager;
            this.dialogService = dialogService;
            this.gsdmlManager = gsdmlManager;
            this.useableSubmodules = new ObservableCollection<UseableSubmoduleItem>();
            this.parameterAssigner = new ParameterAllowedValuesAssigner(new ValueItemRangeManager());
            // The builder gets CheckStateManger as a delegate, so it reads the current check state
            // whenever it asks rather than a value fixed now.
            this.parameterBuilder = new ParameterViewModelBuilder(
                this.parameterAssigner,
                this.eventAggregator,
                this.CheckStateManger);
            this.parameterUpdater = new ParameterUpdater(this.gsdmlManager, gsdmlValueItemRangeManager, topologyManager);
            this.VirtualSubmoduleItems = new ObservableCollection<VirtualSubmoduleItems>();
            this.UseableModules = new ObservableCollection<IGsdmlModule>();
            this.Parameters = new ObservableCollection<IParameterDataGridViewModel>();
            // Parameters is filled from a background task, so WPF bindings must take parametersLock
            // while reading or changing it. Without this, adding rows off the UI thread throws.
            BindingOperations.EnableCollectionSynchronization(this.Parameters, this.parametersLock);
            // Starts out as an already finished task, so the first build can be chained onto it
            // without a null check.
            previousRefreshTask = Task.Run(() =>
            {
                return;
            });
            this.SaveCommand = new RelayPrmCommand<object>(this.SaveParameters);
            this.LoadCommand = new RelayPrmCommand<object>(this.LoadParameters);
            // Both value columns start 200 units wide; ParameterHeaderWidth keeps its default.
            this.ParameterValueWidth = new DataGridLength(200);
            this.ChannelParameterValueWidth = new DataGridLength(200);
            // The same save and load handlers can also be triggered from elsewhere by publishing
            // these events.
            this.eventAggregator.GetEvent<SaveParametersEvent>().Subscribe(this.SaveParameters);
            this.eventAggregator.GetEvent<LoadParametersEvent>().Subscribe(this.LoadParameters);

            // Removing before adding leaves at most one registration of this handler on
            // DataManager. The weak event manager does not keep this view model alive through the
            // subscription.
            System.Windows.WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(DataManager, "PropertyChanged", DataManager_PropertyChanged);
            System.Windows.WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(DataManager, "PropertyChanged", DataManager_PropertyChanged);
            // Syncs at once with a module that is already selected before any change event
            // arrives.
            this.RefreshSelectedModule(DataManager.SelectedModule);
        }

        public ObservableCollection<VirtualSubmoduleItems> VirtualSubmoduleItems
        {
            get { return virtualSubmoduleItems; }
            set
            {
                virtualSubmoduleItems = value;
                this.OnPropertyChanged(nameof(this.VirtualSubmoduleItems));
            }
        }

        public ObservableCollection<IGsdmlModule> UseableModules
        {
            get { return this.useableModules; }
            set
            {
                this.useableModules = value;
                this.OnPropertyChanged(nameof(this.UseableModules));
            }
        }

        public ObservableCollection<IParameterDataGridViewModel> Parameters
        {
            get { return this.parameters; }
            set
            {
                this.parameters = value;
                this.OnPropertyChanged(nameof(this.Parameters));
            }
        }

        public Dorroro.Domain.Gsdml.VirtualSubmoduleItems SelectedVirtualSubmodule
        {
            get
            {
                return this.selectedVirtualSubmodule;
            }

            set
            {
                this.selectedVirtualSubmodule = value;
                // A change is pushed into the module and the rows are rebuilt only when the user
                // made it (not an internal update), a module is selected, and the value really
                // differs from the module's own selection.
                if (!this.isInternalUpdate
                    && this.SelectedModule != default(IoCheckerModule)
                    && this.SelectedModule.SelectedVirtualSubmodule != this.selectedVirtualSubmodule)
                {
                    this.SelectedModule.SelectedVirtualSubmodule = this.selectedVirtualSubmodule;
                    this.RefreshParameters(this.SelectedModule);
                }

                this.OnPropertyChanged(nameof(this.SelectedVirtualSubmodule));
            }
        }

        public IGsdmlModule SelectedUseableModule
        {
            get
            {
                return this.selectedUseableModule;
            }

            set
            {
                this.selectedUseableModule = value;
                if (!this.isInternalUpdate
                    && this.SelectedModule != default(IoCheckerModule)
                    && this.SelectedModule.SelectedUseableModule != this.selectedUseableModule)
                {
                    this.SelectedModule.SelectedUseableModule = this.selectedUseableModule;
                    this.RefreshParameters(this.SelectedModule);
                }

                this.OnPropertyChanged(nameof(this.SelectedUseableModule));
            }
        }

        public UseableSubmoduleItem SelectedUseableSubmodule
        {

            get
            {
                return this.selectedUseableSubmodule;
            }

            set
            {
                this.selectedUseableSubmodule = value;
                // Unlike the other two selection setters, this one writes the choice back into the
                // module but does not rebuild the rows.
                if (!this.isInternalUpdate
                    && this.SelectedModule != default(IoCheckerModule)
                    && this.SelectedModule.SelectedUseableSubmodule != this.selectedUseableSubmodule)
                {
                    this.SelectedModule.SelectedUseableSubmodule = this.selectedUseableSubmodule;
                }

                this.OnPropertyChanged(nameof(this.SelectedUseableSubmodule));
            }
        }

        public ObservableCollection<UseableSubmoduleItem> UseableSubmodules
        {
            get { return this.useableSubmodules; }
            set
            {
                this.useableSubmodules = value;
                this.OnPropertyChanged(nameof(this.UseableSubmodules));
            }
        }

        public object SelectedParameter
        {
            get { return this.selectedParameter; }
            set
            {
                // Raising the change with null first makes bindings see a change even when the
                // same object is set again.
                this.selectedParameter = null;
                this.OnPropertyChanged(nameof(this.SelectedParameter));
                this.selectedParameter = value;
                if (this.selectedParameter != null)
                {
                    // A row selection wipes any cell selection held by channel rows, so the two
                    // kinds of selection are not shown together.
                    this.ClearSelectedCells();
                }

                this.OnPropertyChanged(nameof(this.SelectedParameter));
            }
        }

        private void ClearSelectedCells()
        {
            lock (this.parametersLock)
            {
                // Only channel rows keep cell selections; other row types are skipped.
                foreach (var parameter in this.Parameters)
                {
                    var channelViewModel = parameter as ParameterChannelDataGridViewModel;

                    if (channelViewModel != null)
                    {
                        channelViewModel.SelectedCells.Clear();
                    }
                }
            }
        }

        public IIoCheckDataManager DataManager
        {
            get
            {
                return this.dataManager;
            }

            set
            {
                this.dataManager = value;
                this.OnPropertyChanged(nameof(this.DataManager));
            }
        }

        public IIoCheckerStateManager StateManager
        {
            get
            {
                return this.stateManager;
            }

            set
            {
                this.stateManager = value;
                this.OnPropertyChanged(nameof(this.StateManager));
            }
        }

        public IoCheckerModule SelectedModule
        {
            get
            {
                return this.selectedModule;
            }

            set
            {
                // Only stores and notifies; RefreshSelectedModule is the path that also rebuilds
                // the rows.
                this.selectedModule = value;
                this.OnPropertyChanged(nameof(this.SelectedModule));
            }
        }

        public DataGridLength ParameterValueWidth
        {
            get
            {
                return this.parameterValueWidth;
            }
            set
            {
                this.parameterValueWidth = value;
                this.OnPropertyChanged(nameof(this.ParameterValueWidth));
            }
        }

        public DataGridLength ChannelParameterValueWidth
        {
            get
            {
                return this.channelParameterValueWidth;
            }
            set
            {
                this.channelParameterValueWidth = value;
                this.OnPropertyChanged(nameof(this.ChannelParameterValueWidth));
            }
        }

        public DataGridLength ParameterHeaderWidth
        {
            get
            {
                return this.parameterHeaderWidth;
            }
            set
            {
                this.parameterHeaderWidth = value;
                this.OnPropertyChanged(nameof(this.ParameterHeaderWidth));
            }
        }

        public RelayPrmCommand<object> SaveCommand
        {
            get
            {
                return this.saveCommand;
            }

            set
            {
                this.saveCommand = value;
                this.OnPropertyChanged(nameof(this.SaveCommand));
            }
        }

        public RelayPrmCommand<object> LoadCommand
        {
            get
            {
                return this.loadCommand;
            }

            set
            {
                this.loadCommand = value;
                this.OnPropertyChanged(nameof(this.LoadCommand));
            }
        }

        private RelayCommand collapseAllCommand;
        /// <summary>
        /// Gets The CollapseAll command.
        /// </summary>
        public RelayCommand CollapseAllCommand
        {
            get
            {
                // Created on first access and reused after that.
                return collapseAllCommand ?? (collapseAllCommand =
                           new RelayCommand(this.OnCollapseAll));
            }
        }

        private RelayCommand expandAllCommand;
        /// <summary>
        /// Gets The ExpandAll command.
        /// </summary>
        public RelayCommand ExpandAllCommand
        {
            get
            {
                return expandAllCommand ?? (expandAllCommand =
                           new RelayCommand(this.OnExpandAll));
            }
        }

        private void OnCollapseAll(object obj)
        {
            lock (this.parametersLock)
            {
                // Sets IsExpanded on the top-level rows only, holding the row lock.
                foreach (var parameter in Parameters)
                {
                    parameter.IsExpanded = false;
                }
            }
        }

        private void OnExpandAll(object obj)
        {
            lock (this.parametersLock)
            {
                foreach (var parameter in Parameters)
                {
                    parameter.IsExpanded = true;
                }
            }
        }

        public void RefreshSelectedModule(IoCheckerModule module)
        {
            // Picking the same module object again is ignored, so it is not rebuilt.
            if (this.SelectedModule == module)
            {
                return;
            }

            // No module, or a module of category Head, EthernetTunnel or PnForSafetyPowerModule,
            // gets no rows: the selection is cleared, any running build is stopped and the grid is
            // emptied.
            if (module == default(IoCheckerModule)
                || module.Category == IoCheckerModuleCategory.Head
                || module.Category == IoCheckerModuleCategory.EthernetTunnel
                || module.Category == IoCheckerModuleCategory.PnForSafetyPowerModule)
            {
                this.SelectedModule = default(IoCheckerModule);
                // Taken here as in RefreshParameters, so a stop cannot interleave with the
                // scheduling of a build.
                lock (this.refreshLock)
                {
                    this.StopRefreshTask();
                }

                return;
            }

           

            this.SelectedModule = module;
            // Gives the module a callback that re-links channels on a copy of the current rows.
            this.SelectedModule.UpdateParameters = this.UpdateParameterChannels;
            this.isInternalUpdate = true;
            this.RefreshParameters(module);
            this.isInternalUpdate = false;
        }

        /// <summary>
        /// Rebuilds the selection lists on the calling thread under refreshLock, then builds the
        /// parameter rows on a new background task. Any previous build is stopped first, so only
        /// one build fills Parameters at a time.
        /// </summary>
        private void RefreshParameters(IoCheckerModule module)
        {
            lock (this.refreshLock)
            {
                // Stops the running build before the lists change, so its rows never mix with
                // those of the new module.
                this.StopRefreshTask();
                // From here on, the setters called below only store their values and do not
                // recurse into another refresh.
                this.isInternalUpdate = true;
                this.VirtualSubmoduleItems.Clear();
                this.UseableModules.Clear();
                foreach (var virtualSubmoduleItems in module.Module.VirtualSubmoduleItems)
                {

                    // Items whose Id ends in "OVS" are never listed.
                    if (virtualSubmoduleItems.Id.EndsWith("OVS"))
                    {
                        continue;
                    }

                    // For the listed device IDs every remaining item is kept. On other devices an
                    // item is kept only if its SubmoduleIdentNumber is unique within the module;
                    // two items sharing a number are both left out.
                    if (module.Device.DeviceID == 769 || module.Device.DeviceID == 770 || module.Device.DeviceID == 773
                        || module.Module.VirtualSubmoduleItems.Count(p => p.SubmoduleIdentNumber == virtualSubmoduleItems.SubmoduleIdentNumber) == 1)
                    {
                        this.VirtualSubmoduleItems.Add(virtualSubmoduleItems);
                    }
                }

                // Spaces are removed from the order number before it is compared with the
                // special-feature list. On a match, the list is reduced to the module's first
                // virtual submodule, taken from the unfiltered list.
                var moduleOrderNumbers = module.Module.OrderNumber.Replace(" ", "");
                if (ExtraTreatment.Et200iSpSpecialFeatureModulesOrderNumbers.Contains(moduleOrderNumbers))
                {
                    this.SelectedVirtualSubmodule = module.Module.VirtualSubmoduleItems.FirstOrDefault();
                    VirtualSubmoduleItems.Clear();
                    VirtualSubmoduleItems.Add(module.Module.VirtualSubmoduleItems.FirstOrDefault());
                }

                foreach (var component in module.Module.UseableModules)
                {
                    this.UseableModules.Add(component);
                }

                // Restores the module's stored usable module by matching Id, falling back to the
                // first entry, or null when the list is empty.
                this.SelectedUseableModule = this.UseableModules.FirstOrDefault(p => p.Id == module.Module.SelectedUseableModule?.Id)
                    ?? this.UseableModules.FirstOrDefault();
                this.SelectedVirtualSubmodule = module.Module.SelectedVirtualSubmoduleItem;
                // The first submodule that offers more than one usable submodule is the one whose
                // choice is shown.
                var selectableSubmodule = module.Module.Submodules.FirstOrDefault(p => p.UseableSubmodules.Count > 1);

                this.useableSubmodules.Clear();

                // The submodule choice is offered only when no virtual submodule is selected. The
                // list starts with module.EmptySubmodule, followed by the options.
                if (this.SelectedVirtualSubmodule == default(VirtualSubmoduleItems)
                    && selectableSubmodule != default(Submodule))
                {
                    this.useableSubmodules.Add(module.EmptySubmodule);
                    this.useableSubmodules.AddRange(selectableSubmodule.UseableSubmodules);
                    // If the submodule is used for parametrization, the option whose hex ident
                    // number converts to the submodule's number is chosen. Otherwise the first
                    // entry, the empty submodule, is chosen.
                    module.SelectedUseableSubmodule = selectableSubmodule.IsUsedForParametrization
                        ? selectableSubmodule.UseableSubmodules.FirstOrDefault(p =>
                        p.Submodule.SubmoduleIdentNumber.ConvertHexToInt() == selectableSubmodule.SubmoduleIdentNumber)
                        : this.useableSubmodules.FirstOrDefault();
                    this.SelectedUseableSubmodule = module.SelectedUseableSubmodule;
                }
                this.isInternalUpdate = false;

                // Read after StopRefreshTask has bumped the counter. For example, if module A's
                // build captured 5 and a switch to module B bumps the counter to 6, A's task stops
                // at its next check, and B's build captures 6.
                var generation = Volatile.Read(ref this.refreshGeneration);
                // Runs on the thread pool after the previous build has ended, whether that build
                // finished, returned early or faulted.
                this.previousRefreshTask = this.previousRefreshTask.ContinueWith(_ =>
                {
                    if (generation != Volatile.Read(ref this.refreshGeneration))
                    {
                        return;
                    }

                    // Clears the cancel request set by StopRefreshTask. Because the builds are
                    // chained, this cannot revive an older build.
                    this.parameterBuilder.IsCancellatioRequested = false;
                    // Rows are built into a local collection, so the grid never shows a half-built
                    // set.
                    var parameters = new ObservableCollection<IParameterDataGridViewModel>();
                    // For these device IDs, the rows of every module in DataManager.Modules are
                    // built, not only those of the selected one.
                    if (module.Device.DeviceID == 774 || module.Device.DeviceID == 794)
                    {
                        foreach (var currentModule in this.DataManager.Modules)
                        {
                            this.parameterBuilder.BuildParameterStructure(currentModule.Device, currentModule.Module, parameters);
                        }
                    }
                    else
                    {
                        this.parameterBuilder.BuildParameterStructure(module.Device, module.Module, parameters);
                        // An IoMasterSystemRedundancyS2 module on device 773 whose second module
                        // is a PnForSafetyModule also gets that module's rows, built with the
                        // selected module's device.
                        if (module.Category == IoCheckerModuleCategory.IoMasterSystemRedundancyS2 && module.Device.DeviceID == 773
                            && this.DataManager.Modules.Count > 1 && this.DataManager.Modules[1].Category == IoCheckerModuleCategory.PnForSafetyModule)
                        {
                            this.parameterBuilder.BuildParameterStructure(module.Device, this.DataManager.Modules[1].Module, parameters);
                        }
                    }

                    // Checked again after the build, which can take long, so no linking is done
                    // for an outdated module.
                    if (generation != Volatile.Read(ref this.refreshGeneration))
                    {
                        return;
                    }

                    // Links the channels before the rows become visible. If another linking run is
                    // in progress, this returns at once and the rows are added unlinked.
                    this.UpdateParameterChannels(parameters);
                    lock (this.parametersLock)
                    {
                        // Checked under the same lock that ClearParameters takes. StopRefreshTask
                        // bumps the counter before clearing, so either this sees the new value and
                        // returns, or it adds its rows before the clear runs and they are cleared
                        // with the rest.
                        if (generation != Volatile.Read(ref this.refreshGeneration))
                        {
                            return;
                        }

                        foreach (var p in parameters)
                        {
                            Parameters.Add(p);
                        }
                    }
                }, TaskScheduler.Default);
            }
        }

        /// <summary>
        /// Asks the builder to cancel and marks the running build as outdated, so it adds no rows.
        /// The next build runs after the previous one has ended and resets the cancel flag itself.
        /// The grid is cleared.
        /// </summary>
        private void StopRefreshTask()
        {
            // Must come before the clear; the final check in the build relies on this order.
            Interlocked.Increment(ref this.refreshGeneration);
            this.parameterBuilder.IsCancellatioRequested = true;
            this.ClearParameters(false);
        }

        public void ClearParameterSelection(DataGridCellInfo? dataGridCellInfo)
        {
            // The row selection is dropped first, and then the builder clears its cell selection
            // for the given cell, under the row lock.
            this.SelectedParameter = null;
            lock (this.parametersLock)
            {
                this.parameterBuilder.ClearSelection(Parameters, dataGridCellInfo);
            }
        }

        private void ClearParameters(bool forceGc = false)
        {
            lock (this.parametersLock)
            {
                // The builder empties the rows while holding the lock that WPF and the build task
                // also use.
                this.parameterBuilder.Clear(Parameters);
            }

            this.reselectionCounter++;

            // The collection runs on the 11th call since the last reset, or at once when forceGc
            // is true. The single | evaluates both operands, with no other effect.
            if (this.reselectionCounter > 10 | forceGc)
            {
                GC.WaitForPendingFinalizers(); // force gc for cyclic memory leaks
                GC.Collect(); // force gc for cyclic memory leaks                        
                GC.WaitForPendingFinalizers();
                GC.Collect();

                this.reselectionCounter = 0;
            }
        }

        public void SaveParameters(object parameter)
        {
            // The argument is not used; nothing happens unless a path is picked in the dialog.
            var dialogResult = this.dialogService.ShowSaveFileDialog("ModuleParametersDirectory", DialogType.SingleFileSelection);
            if (dialogResult.PathSelected)
            {
                try
                {
                    this.DataManager.Device.SaveModuleParameters(dialogResult.FullPath);
                }
                catch (Exception ex)
                {
                    // On failure, the partly written file is deleted, so no broken parameter file
                    // remains, and the error is shown.
                    DorroroLogger.LogException(ex);
                    FileService.DeleteIfExists(dialogResult.FullPath);
                    this.messageBoxService.ShowError(Resources.Msg_IoCheckerControls_Views_ParameterControl_SaveParameters_Title, ex.Message);
                }
            }
        }

        public void LoadParameters(object parameter)
        {
            // The dialog is inside the try as well, so its failures are reported the same way as
            // load failures.
            try
            {
                var dialogResult = this.dialogService.ShowOpenFileDialog(
                    "ModuleParametersDirectory",
                    DialogType.SingleFileSelection,
                    false,
                    true);

                if (dialogResult.PathSelected)
                {
                    SerializableCollection<IModule> moduleParameter = DataManager.Device.LoadModuleParameters(dialogResult.FullPath);
                    // The state moves to ParameterSet only after the loaded parameters are stored;
                    // on failure the state stays as it was.
                    this.dataManager.ModuleParameters = moduleParameter;
                    StateManager.State = IOCheckState.ParameterSet;
                }
            }
            catch (Exception ex)
            {
                var errorMsg = Resources.Msg_IoCheckerControls_ViewModels_ParameterControl_AssignmentFailed;
                this.messageBoxService.ShowError(errorMsg, ex.Message);
            }
        }

        private void DataManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of SelectedModule matter. Invoke runs the refresh synchronously on the
            // UI thread, whichever thread raised the event.
            if (e.PropertyName == nameof(DataManager.SelectedModule))
            {
                this.dispatcher.Invoke(() =>
                {
                    // A change to null is ignored here, so the grid keeps showing the previous
                    // module.
                    if (DataManager.SelectedModule != default(IoCheckerModule))
                    {
                        this.RefreshSelectedModule(DataManager.SelectedModule);
                    }
                });
            }
        }

        private void UpdateParameterChannels()
        {
            ObservableCollection<IParameterDataGridViewModel> parameters;
            // Copies the rows under the lock, so linking can walk them without holding the lock
            // while the grid changes.
            lock (this.parametersLock)
            {
                parameters = new ObservableCollection<IParameterDataGridViewModel>(Parameters);
            }

            this.UpdateParameterChannels(parameters);
        }

        private void UpdateParameterChannels(ObservableCollection<IParameterDataGridViewModel> parameters)
        {
            // The lock covers only the check and set of the flag. The long linking work runs
            // unlocked, but only one run at a time, and a run without a selected module does
            // nothing.
            lock (this.parameterUpdateLock)
            {
                if (this.SelectedModule == default(IoCheckerModule) || this.isParameterUpdate)
                {
                    return;
                }

                this.isParameterUpdate = true;
            }

            try
            {
                // GetChannelData is called on the UI thread, but the Where is not materialized
                // there, so the filter runs on this thread each time the result is enumerated.
                var channelViewModels = this.dispatcher.Invoke(() => { return this.SelectedModule.ResolveModuleViewModel().GetChannelData().Where(p => p.Module == this.SelectedModule); });
                // The offset is fixed by the first identifier that takes the port path on the
                // listed devices: an identifier with ChannelIndex 2 gives offset 1, so index 3
                // then looks for "2".
                var isFirstChannel = true;
                var channelOffset = 0;
                foreach (var parameter in parameters)
                {
                    var channelViewModel = parameter as ParameterChannelDataGridViewModel;

                    if (channelViewModel == null)
                    {
                        continue;
                    }

                    foreach (var group in channelViewModel.Parameters)
                    {
                        foreach (var parameterViewModel in group.Parameters)
                        {
                            foreach (var identifier in parameterViewModel.Channel.Identifiers)
                            {
                                // The comparison ignores case. Port channels, and subslot channels
                                // on device 794, take this path.
                                if (channelViewModel.ChannelName.ToLower().Contains("port")
                                    || (channelViewModel.ChannelName.ToLower().Contains("subslot") && this.dataManager.Device.DeviceID == 794))
                                {
                                    var channelViewModelsList = channelViewModels.ToList();

                                    if (this.dataManager.Device.DeviceID == 774 || this.dataManager.Device.DeviceID == 794)
                                    {
                                        if (isFirstChannel)
                                        {
                                            channelOffset = (identifier.ChannelIndex == 2) ? 1 : 0;
                                            isFirstChannel = false;
                                        }
                    
                                        // The channel view models of the IOLinkMaster module
                                        // replace the selected module's list for this identifier.
                                        var iolinkModule = this.dataManager.Modules.FirstOrDefault(p => p.Category == IoCheckerModuleCategory.IOLinkMaster);

                                        channelViewModelsList = this.dispatcher.Invoke(() =>
                                        {
                                            return iolinkModule.ResolveModuleViewModel().GetChannelData().Where(p => p.Module.Category == IoCheckerModuleCategory.IOLinkMaster);
                                        }).ToList();

                                        // Matches the first entry whose ChannelIndex text has no
                                        // "Q" and contains the shifted number as a substring. With
                                        // an offset of 1, identifier 4 looks for "3".
                                        var iolinkChannelViewModel = channelViewModelsList.FirstOrDefault(p => !p.ChannelIndex.Contains("Q") &&
                                                                               p.ChannelIndex.Contains((identifier.ChannelIndex - channelOffset).ToString()));
                                        identifier.ChannelViewModel = iolinkChannelViewModel;
                                    }

                                    // Runs after the branch above, so for an IOLinkMaster module
                                    // on those devices it replaces that assignment with an
                                    // unshifted match.
                                    if (this.SelectedModule.Category == IoCheckerModuleCategory.IOLinkMaster)
                                    {
                                        var iolinkChannelViewModel = channelViewModelsList.FirstOrDefault(p => !p.ChannelIndex.Contains("Q") && p.ChannelIndex.Contains(identifier.ChannelIndex.ToString()));
                                        identifier.ChannelViewModel = iolinkChannelViewModel;
                                     
                                    }
                                }
                                else if (channelViewModel.ChannelName.ToLower().Contains("subslot") && this.SelectedModule.Category == IoCheckerModuleCategory.IOLinkMaster)
                                {
                                    // Subslot channels on an IOLinkMaster are shifted down by one:
                                    // identifier 2 looks for an index containing "1".
                                    var iolinkChannelViewModel = channelViewModels.FirstOrDefault(p => !p.ChannelIndex.Contains("Q") && p.ChannelIndex.Contains((identifier.ChannelIndex - 1).ToString()));
                                    identifier.ChannelViewModel = iolinkChannelViewModel;

                                }
                                else
                                {
                                    // Matches by absolute channel number first, then falls back to
                                    // an exact match of the ChannelIndex text.
                                    var potentialChannelViewModels = channelViewModels.FirstOrDefault(p => p.AbsoluteChannelNumber == identifier.ChannelIndex);

                                    identifier.ChannelViewModel = potentialChannelViewModels;

                                    if (identifier.ChannelViewModel is null)
                                    {
                                        potentialChannelViewModels = channelViewModels.FirstOrDefault(p => p.ChannelIndex == identifier.ChannelIndex.ToString());

                                        identifier.ChannelViewModel = potentialChannelViewModels;
                                    }
                                      
                                }
                            }
                        }
                    }
                }

                // After linking, the selected module is published on the UI thread.
                this.dispatcher.Invoke(() =>
                {
                    this.eventAggregator.GetEvent<UpdateModuleProtocolEvent>().Publish(this.SelectedModule);
                });
            }
            finally
            {
                lock (this.parameterUpdateLock)
                {
                    // Runs in finally, so an exception during linking does not block every later
                    // linking run.
                    this.isParameterUpdate = false;
                }
            }
        }

        /// <summary>
        /// True only in the ProjectLoaded and ParameterSet states; the builder receives this check
        /// as a delegate.
        /// </summary>
        private bool CheckStateManger()
        {
            return this.StateManager.State == IOCheckState.ProjectLoaded || this.StateManager.State == IOCheckState.ParameterSet;
        }
    }
}
