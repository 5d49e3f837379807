/*
 * Maintains one bindable list that merges three kinds of rows: wrapped module diagnostic entries,
 * wrapped alarm log entries, and a parametrization-fault row for each module in that state. Weak
 * collection-changed handlers on the alarm logger and on each module's diagnostic collection feed
 * add, remove and reset changes into the list through the dispatcher captured at construction.
 * After each change UpdateModules links rows to modules by slot number, sets each module's
 * diagnostics marker and drops rows not linked to a current module. A Modules change on the data
 * manager rewires the handlers and rebuilds the non-alarm rows. The selected row is kept in step
 * with the data manager's selected module in both directions.
 */
using ModulesInterop;
using Dorroro.Domain;
using Dorroro.IoCheckerApplication;
using Dorroro.IoCheckerControls.Properties;
using Velteza.Common.ViewModels;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Dorroro.IoCheckerControls.ViewModels
{
    /// <summary>
    /// Provides bindable properties and commands for the diagnostics panel
    /// </summary>
    public class DiagnosticsViewModel : ViewModelBase
    {

        #region Fields

        IDevice device;
        IAlarmLogger alarmLogger;
        readonly IIoCheckDataManager dataManager;
        SerializableCollection<DiagnosticEntryViewModel> diagnosticEntries;
        /// <summary>
        /// Dispatcher of the thread that built this instance; the collection handlers invoke their
        /// work on it synchronously, so list changes coming from those events happen on that
        /// thread.
        /// </summary>
        readonly Dispatcher dispatcher;
        /// <summary>
        /// Holds the data manager's own Modules collection, replaced by reference on each Modules
        /// change.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<IoCheckerModule> modules;
        DiagnosticEntryViewModel selectedEntry;
        IIoTestModuleSettings moduleSettings;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsViewModel"/> class.
        /// </summary>
        /// <param name="dataManager">The data manager.</param>
        /// <param name="alarmLogger">The alarm logger.</param> 
        /// <param name="moduleSettings">IIoTestModuleSettings.</param> 
        public DiagnosticsViewModel(IIoCheckDataManager dataManager, IAlarmLogger alarmLogger, IIoTestModuleSettings moduleSettings)
        {
            dispatcher = Dispatcher.CurrentDispatcher;

            this.dataManager = dataManager;
            Device = dataManager.Device;
            Modules = dataManager.Modules;
            AlarmLogger = alarmLogger;
            this.moduleSettings = moduleSettings;
            // AlarmLogger and Modules must already be set because this reads both; it only
            // subscribes, and existing diagnostics and alarms are not loaded here, so rows appear
            // only after a Modules change or a collection event arrives.
            AddEventHandlers();
            DiagnosticEntries = new SerializableCollection<DiagnosticEntryViewModel>();
            // Weak subscription, so the data manager does not keep this view model alive; the cast
            // throws if the data manager does not implement INotifyPropertyChanged.
            WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler((System.ComponentModel.INotifyPropertyChanged)dataManager, "PropertyChanged", DataManager_PropertyChanged);
        }

        #endregion Constructors

        #region Event handling

        /// <summary>
        /// Handles the PropertyChanged event of the DataManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        public void DataManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // When the device changed along with the modules, handlers come off under the old
            // Device and go back on under the new one; both calls still see the old Modules, and
            // the block below moves them onto the new modules.
            if (e.PropertyName == "Modules" && dataManager.Device != Device)
            {
                RemoveEventHandlers();
                Device = dataManager.Device;
                AddEventHandlers();
            }
            if (e.PropertyName == "Modules")
            {
                // Unsubscribes from the old modules' collections before Modules is replaced,
                // because RemoveEventHandlers walks the Modules property.
                RemoveEventHandlers();
                Modules = dataManager.Modules;
                // Module diagnostics and conflict entries are rebuilt from scratch; alarm entries are
                // kept and relinked to the new modules.
                foreach (var entry in DiagnosticEntries.Where(p => p.AlarmLogEntry == null).ToList())
                {
                    DiagnosticEntries.Remove(entry);
                }
                // Re-adds diagnostic rows from each new module; UpdateModules then adds
                // parametrization rows and relinks the kept alarm rows by slot.
                RefreshDiagnosticEntries();
                UpdateModules();
                // Keeps the current selection if it survived the rebuild; otherwise selects the
                // first row of the data manager's selected module, or null if that module has
                // none.
                if (SelectedEntry == null || !DiagnosticEntries.Contains(SelectedEntry))
                {
                    SelectedEntry = DiagnosticEntries.FirstOrDefault(p => p.Module == dataManager.SelectedModule);
                }
                // Subscribes to the new modules' diagnostic collections only after the rows have
                // been rebuilt from them.
                AddEventHandlers();
            }
            if (e.PropertyName == "SelectedModule")
            {
                // The chosen row's Module equals the selected module, so the SelectedEntry setter
                // does not write back to the data manager; the result is null when that module has
                // no rows.
                SelectedEntry = DiagnosticEntries.FirstOrDefault(p => p.Module == dataManager.SelectedModule);
            }
        }

        #endregion // Event handling

        #region Data

        /// <summary>
        /// Gets or sets the diagnostic entries.
        /// </summary>
        public SerializableCollection<DiagnosticEntryViewModel> DiagnosticEntries
        {
            get { return diagnosticEntries; }
            set
            {
                // Replacing the list does not resubscribe anything; the handlers reach the list
                // through this property, so they act on whichever instance is current.
                diagnosticEntries = value;
                OnPropertyChanged("DiagnosticEntries");
            }
        }

        /// <summary>
        /// Gets or sets the selected entry.
        /// </summary>
        public DiagnosticEntryViewModel SelectedEntry
        {
            get { return selectedEntry; }
            set
            {
                selectedEntry = value;
                // Writes back only when the module differs, which keeps a SelectedModule change
                // from bouncing between the data manager and this setter; a null entry leaves the
                // data manager's selection unchanged.
                if (selectedEntry != null && dataManager.SelectedModule != selectedEntry.Module)
                {
                    dataManager.SelectedModule = selectedEntry.Module;
                }
                OnPropertyChanged("SelectedEntry");
            }
        }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        public IDevice Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
                OnPropertyChanged("Device");
            }
        }

        /// <summary>
        /// Gets or sets the modules.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IoCheckerModule> Modules
        {
            get
            {
                return modules;
            }
            set
            {
                modules = value;
                OnPropertyChanged("Modules");
            }
        }

        /// <summary>
        /// Gets or sets the alarm logger.
        /// </summary>
        public IAlarmLogger AlarmLogger
        {
            get
            {
                return alarmLogger;
            }
            set
            {
                alarmLogger = value;
                OnPropertyChanged("AlarmLogger");
            }
        }

        #endregion // Data

        #region eventHandlers

        /// <summary>
        /// Adds the event handlers.
        /// </summary>
        public void AddEventHandlers()
        {
            // Without a device nothing is subscribed; with one, a null Modules makes the loop
            // below throw.
            if (Device != null)
            {
                //alarms
                WeakEventManager<System.Collections.Specialized.INotifyCollectionChanged, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.AddHandler((System.Collections.Specialized.INotifyCollectionChanged)alarmLogger.AlarmLogEntries, "CollectionChanged", AlarmsCollectionChanged);

                foreach (var module in Modules)
                {
                    // Every module's diagnostic collection gets the same handler, which later
                    // finds the sending module by comparing collections.
                    WeakEventManager<System.Collections.Specialized.INotifyCollectionChanged, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.AddHandler((System.Collections.Specialized.INotifyCollectionChanged)module.Module.DiagnosticEntries, "CollectionChanged", ModuleDiagnosticEntriesCollectionChanged);
                }
            }
        }

        /// <summary>
        /// Removes the event handlers.
        /// </summary>
        public void RemoveEventHandlers()
        {
            // Must see the same Device and Modules that were current when subscribing;
            // DataManager_PropertyChanged calls it before replacing either.
            if (Device != null)
            {
                //alarms
                WeakEventManager<System.Collections.Specialized.INotifyCollectionChanged, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.RemoveHandler((System.Collections.Specialized.INotifyCollectionChanged)alarmLogger.AlarmLogEntries, "CollectionChanged", AlarmsCollectionChanged);

                //module diagnostics
                foreach (IoCheckerModule item in Modules)
                {
                    WeakEventManager<System.Collections.Specialized.INotifyCollectionChanged, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.RemoveHandler((System.Collections.Specialized.INotifyCollectionChanged)item.Module.DiagnosticEntries, "CollectionChanged", ModuleDiagnosticEntriesCollectionChanged);
                }
            }
        }

        /// <summary>
        /// Runs on the raising thread and marshals to the dispatcher; the nested Invoke calls
        /// inside RefreshDiagnosticEntries then run inline because they are already on the
        /// dispatcher thread.
        /// </summary>
        private void ModuleDiagnosticEntriesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            dispatcher.Invoke((Action)(() =>
            {
                SerializableCollection<DiagnosticEntry> entries = sender as SerializableCollection<DiagnosticEntry>;

                // Finds the module whose DiagnosticEntries compares == to the sender; when none
                // matches, only UpdateModules runs.
                var module = Device.Modules.FirstOrDefault(p => p.DiagnosticEntries == entries);

                if (module != null)
                {
                    RefreshDiagnosticEntries(module, e);
                }
                UpdateModules();
            }));
        }
        /// <summary>
        /// Applies one change notification from a module's diagnostics: Add wraps new entries,
        /// Remove drops matching rows, Reset clears that module's diagnostic rows; Replace and Move
        /// match no branch and change nothing here.
        /// </summary>
        private void RefreshDiagnosticEntries(IModule currentModule, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                dispatcher.Invoke((Action)(() =>
                {
                    foreach (var item in e.NewItems)
                    {
                        DiagnosticEntry diagnosticEntry = item as DiagnosticEntry;
                        // New entries are kept only when their SlotNumber equals the ModuleIndex
                        // of some data manager module; an entry for slot 5 while the modules sit
                        // at slots 1 to 4 is ignored.
                        if (diagnosticEntry != null && dataManager.Modules.FirstOrDefault(p => p.Module.ModuleIndex == diagnosticEntry.SlotNumber) != null)
                        {
                            DiagnosticEntryViewModel m = new DiagnosticEntryViewModel(diagnosticEntry, moduleSettings);
                            DiagnosticEntries.Add(m);
                        }
                    }
                    UpdateModules();
                }));
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                dispatcher.Invoke((Action)(() =>
                {
                    foreach (var item in e.OldItems)
                    {
                        DiagnosticEntry diagnosticEntry = item as DiagnosticEntry;
                        if (diagnosticEntry != null)
                        {
                            // Removes one row per removed item, the first whose wrapped entry
                            // Equals it; rows whose DiagnosticEntry is null are skipped.
                            DiagnosticEntryViewModel m = DiagnosticEntries.FirstOrDefault(p=> p.DiagnosticEntry!=null && p.DiagnosticEntry.Equals(diagnosticEntry));
                            if (m != null)
                            {
                                DiagnosticEntries.Remove(m);
                            }
                        }
                    }
                    UpdateModules();
                }));
            }

            // Reset removes only the sending module's diagnostic entries; alarms, parameter-conflict
            // entries and other modules' entries stay.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                dispatcher.Invoke((Action)(() =>
                {
                    foreach (var diagnosticEntry in DiagnosticEntries.ToList())
                    {
                        // Module is set only by UpdateModules, so a row never linked to a module
                        // survives the reset.
                        if (diagnosticEntry.DiagnosticEntry != null && diagnosticEntry.Module?.Module == currentModule)
                        {
                            DiagnosticEntries.Remove(diagnosticEntry);
                        }
                    }
                    UpdateModules();
                }));
            }
        }

        /// <summary>
        /// Reconciles each current module in turn; on a Modules change it runs after the non-alarm
        /// rows were removed.
        /// </summary>
        private void RefreshDiagnosticEntries()
        {
            foreach (var item in Modules)
            {
                RefreshDiagnosticEntries(item.Module);
            }
        }
        /// <summary>
        /// Reconciles rows against one module's current entries: matched rows take the device time
        /// stamp, unmatched rows of this module go, and unmatched device entries are added when
        /// their slot matches a module; rows for A and B against device entries B and C leave A
        /// removed, B re-stamped and a new row for C.
        /// </summary>
        private void RefreshDiagnosticEntries(IModule currentModule)
        {
            // Any exception during reconciliation is swallowed, leaving the rows with whatever
            // changes were made before it.
            try
            {

                // Works on a copy so matched entries can be struck off without touching the
                // module's collection; whatever remains afterwards still lacks a row.
                var lstfromdevice = currentModule.DiagnosticEntries?.ToList();
                // Iterates a snapshot because rows are removed inside the loop.
                foreach (DiagnosticEntryViewModel entry in DiagnosticEntries.ToList())
                {
                    if (entry.DiagnosticEntry != null)
                    {
                        // Matching uses Equals and ignores which module the row belongs to; a
                        // match is struck from the copy so the add loop below does not duplicate
                        // it.
                        var update = lstfromdevice?.FirstOrDefault(p => p.Equals(entry.DiagnosticEntry));
                        if (update != null)
                        {
                            entry.TimeStamp = update.TimeStamp;
                            lstfromdevice.Remove(update);
                        }
                        else
                            if (entry?.Module?.Module == currentModule)
                        {
                            // Only this module's rows are removed; unmatched rows of other modules
                            // wait for their own module's pass.
                            DiagnosticEntries.Remove(entry);
                        }
                    }
                }

                foreach (var diagnosticEntry in lstfromdevice)
                {
                    // Same slot filter as the Add branch above: entries whose slot matches no data
                    // manager module get no row.
                    var module = dataManager?.Modules?.FirstOrDefault(p => diagnosticEntry != null && p.Module?.ModuleIndex == diagnosticEntry.SlotNumber);
                    if(module != null)
                    {
                        DiagnosticEntryViewModel m = new DiagnosticEntryViewModel(diagnosticEntry, moduleSettings);
                        DiagnosticEntries.Add(m);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // Responds to adding removing when alarms are added removed.
        private void AlarmsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            // Every added alarm becomes a row regardless of slot; UpdateModules then removes it
            // unless it ends up linked to a current module, which happens for rows whose slot
            // matches.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                dispatcher.Invoke((Action)(() =>
                {
                    foreach (var item in e.NewItems)
                    {
                        IAlarmLogEntry alarmLogEntry = item as IAlarmLogEntry;
                        if (alarmLogEntry != null)
                        {
                            DiagnosticEntryViewModel m = new DiagnosticEntryViewModel(alarmLogEntry, moduleSettings);
                            DiagnosticEntries.Add(m);
                        }
                    }
                    UpdateModules();
                }));
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                dispatcher.Invoke((Action)(() =>
                {
                    foreach (var item in e.OldItems)
                    {
                        IAlarmLogEntry oldAlarm = item as IAlarmLogEntry;
                        if (oldAlarm != null)
                        {
                            // Removes one row per removed alarm, the first whose AlarmLogEntry
                            // Equals it.
                            DiagnosticEntryViewModel m = DiagnosticEntries.FirstOrDefault(p => p.AlarmLogEntry != null && p.AlarmLogEntry.Equals(oldAlarm));
                            if (m != null)
                            {
                                DiagnosticEntries.Remove(m);
                            }
                        }
                    }
                    UpdateModules();
                }));
            }

            // A reset of the alarm log drops every alarm row and keeps diagnostic and
            // parametrization rows.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                dispatcher.Invoke((Action)(() =>
                {
                    foreach (var alarm in DiagnosticEntries.ToList())
                    {
                        if (alarm.AlarmLogEntry != null)
                        {
                            DiagnosticEntries.Remove(alarm);
                        }
                    }
                    UpdateModules();
                }));
            }
        }

        #endregion

        #region Update


        /// <summary>
        /// Runs after every row change: refreshes each module's parametrization row, points rows
        /// whose SlotNumber equals the module's ModuleIndex at that module, sets the marker, then
        /// removes rows not linked to a current module.
        /// </summary>
        private void UpdateModules()
        {
            foreach (var module in Modules)
            {
                UpdateParametrization(module);

                // Deferred query, evaluated once by the loop and again by Any; both see the same
                // rows because nothing changes the list in between.
                var indicatorEntries = DiagnosticEntries.Where(p => p.SlotNumber == module.Module.ModuleIndex);


                foreach (var indicator in indicatorEntries)
                {
                    indicator.Module = module;
                }

                // modifie the marker in the left column
                module.IsDiagnostics = indicatorEntries.Any();
            }

            // Catches rows whose slot matches no module and rows still pointing at a module that
            // left Modules; with modules at slots 1 and 2, a row for slot 3 keeps a null or stale
            // Module and is removed.
            List<DiagnosticEntryViewModel> removeItems = DiagnosticEntries.Where(p => !Modules.Contains(p.Module)).ToList();
            if (removeItems.Any())
            {
                DiagnosticEntries.RemoveItems(removeItems);
            }
        }
        /// <summary>
        /// Keeps a module's parametrization row in line with its state: a faulting module gets one
        /// added or its time stamp refreshed, a module out of that state has it removed, and
        /// otherwise nothing happens.
        /// </summary>
        private void UpdateParametrization(IoCheckerModule module)
        {
            // The candidate is built on every call and stamped with the current time; unless it is
            // added, it serves only as the probe for Equals.
            DiagnosticEntryViewModel parametrizationViewModel = new DiagnosticEntryViewModel(module, moduleSettings)
            {
                Description = Resources.Msg_IoCheckerControls_ViewModels_Diagnostics_WrongParametrization,
                Details = Resources.Msg_IoCheckerControls_ViewModels_Diagnostics_CheckConflicts,
                TimeStamp = DateTime.Now
            };

            // Finds an earlier row by DiagnosticEntryViewModel.Equals against the candidate.
            DiagnosticEntryViewModel alreadyContains = DiagnosticEntries.FirstOrDefault(p => p.Equals(parametrizationViewModel));

            if (alreadyContains == null)
            {
                if (module.OperationState == ModuleState.ParametrizationFault)
                {
                    DiagnosticEntries.Add(parametrizationViewModel);
                }
            }
            else
            {
                if (module.OperationState == ModuleState.ParametrizationFault)
                {
                    // Because UpdateModules runs after every change, the time stamp of a lasting
                    // fault moves forward with each update.
                    alreadyContains.TimeStamp = parametrizationViewModel.TimeStamp;
                }
                else
                {
                    DiagnosticEntries.Remove(alreadyContains);
                }
            }
        }

        #endregion
    }
}
