/*
 * Builds a slot-by-slot comparison of the modules of the comparison data manager's first and
 * second device for a dialog. Each device's modules are ordered by module index, with placeholder
 * empty modules filling the gaps and padding the tail, so the two lists can be paired by position.
 * Each pair in which at least one side is a real module becomes a ModuleViewModel row. The whole
 * list is rebuilt on the captured dispatcher whenever either device's module collection changes,
 * and the weak handlers are removed when the cancel command closes the dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Dorroro.Domain;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Dorroro.Gui.Modules.ComparisonModule.Properties;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    /// <summary>
    /// ViewModel for the Module Comparison...
    /// </summary>
    public class ModuleComparisonViewModel : DialogViewModelBase
    {
        #region Fields

        private ObservableCollection<ModuleViewModel> modules;
        /// <summary>
        /// Dispatcher of the constructing thread; ModulesCollectionChanged rebuilds the rows
        /// through it.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private RelayCommand cancelCommand;
        private string firstTopologyHeader;
        private string secondTopologyHeader;
        /// <summary>
        /// One past the highest module index found on either device. CreateModules pads both lists
        /// with empty slots up to, but not including, this value.
        /// </summary>
        private int maxModules;

        private GridLength leftColumnWidth;
        private GridLength rightColumnWidth;

        private IComparisonDataManager comparisonGuiManager;
        #endregion

        #region CTor

        /// <summary>
        /// Constructor.Initializes the ViewModel...
        /// </summary>
        /// <param name="comparisonGuiManager">The comparison data manager.</param>
        public ModuleComparisonViewModel(IComparisonDataManager comparisonGuiManager)
        {
            this.dispatcher = Dispatcher.CurrentDispatcher;

            this.ComparisonGuiManager = comparisonGuiManager;

            // Weak handlers let changes to the device module collections rebuild the dialog
            // without those collections keeping this view model alive. Close removes them again.
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(this.ComparisonGuiManager.FirstDevice.Modules, "CollectionChanged", this.ModulesCollectionChanged);
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(this.ComparisonGuiManager.SecondDevice.Modules, "CollectionChanged", this.ModulesCollectionChanged);

            // Both columns start with equal star widths, splitting the space in half.
            this.RightColumnWidth = new GridLength(1, GridUnitType.Star);
            this.LeftColumnWidth = new GridLength(1, GridUnitType.Star);

            this.Initialize();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets cancel command.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                // Created on first access and reused afterwards, so bindings always get the same
                // command instance.
                this.cancelCommand = this.cancelCommand ?? new RelayCommand(p => this.Close());
                return this.cancelCommand;
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// Gets or sets GuiLogic for Topology Comparison...
        /// </summary>
        public IComparisonDataManager ComparisonGuiManager
        {
            get { return this.comparisonGuiManager; }
            set
            {
                this.comparisonGuiManager = value;
                this.OnPropertyChanged("ComparisonGuiManager");
            }
        }

        /// <summary>
        /// Gets or sets modules...
        /// </summary>
        public ObservableCollection<ModuleViewModel> Modules
        {
            get { return this.modules; }
            set
            {
                this.modules = value;
                this.OnPropertyChanged("Modules");
            }
        }

        /// <summary>
        /// Gets or sets FirstTopology Header...
        /// </summary>
        public string FirstTopologyHeader
        {
            get { return this.firstTopologyHeader; }
            set
            {
                this.firstTopologyHeader = value;
                this.OnPropertyChanged("FirstTopologyHeader");
            }
        }

        /// <summary>
        /// Gets or sets SecondTopology Header...
        /// </summary>
        public string SecondTopologyHeader
        {
            get { return this.secondTopologyHeader; }
            set
            {
                this.secondTopologyHeader = value;
                this.OnPropertyChanged("SecondTopologyHeader");
            }
        }

        /// <summary>
        /// Gets or sets LeftColumnWidth...
        /// </summary>
        public GridLength LeftColumnWidth
        {
            get { return this.leftColumnWidth; }
            set
            {
                this.leftColumnWidth = value;
                this.OnPropertyChanged("LeftColumnWidth");
            }
        }

        /// <summary>
        /// Gets or sets RightColumnWidth...
        /// </summary>
        public GridLength RightColumnWidth
        {
            get { return this.rightColumnWidth; }
            set
            {
                this.rightColumnWidth = value;
                this.OnPropertyChanged("RightColumnWidth");
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// In CreateModules, module indices at or above this value get no empty slots filled in
        /// before them.
        /// </summary>
        private static readonly int MaxModuleIndex = 65;

        /// <summary>
        /// Initializes the View Model...
        /// </summary>
        private void Initialize()
        {
            // Everything is rebuilt from scratch on each call, and Modules is replaced with a new
            // collection each time, including every rebuild triggered by ModulesCollectionChanged.
            ObservableCollection<IModule> modules1 = new ObservableCollection<IModule>();
            ObservableCollection<IModule> modules2 = new ObservableCollection<IModule>();

            this.Modules = new ObservableCollection<ModuleViewModel>();

            // Max throws on an empty sequence, so each device needs at least one module here.
            // Example: first device indices 0, 2, 5 and second device indices 1, 6 give max(5, 6)
            // + 1 = 7.
            this.maxModules = Math.Max(this.ComparisonGuiManager.FirstDevice.Modules.Max(p => p.ModuleIndex), this.ComparisonGuiManager.SecondDevice.Modules.Max(p => p.ModuleIndex)) + 1;

            this.CreateModules(this.ComparisonGuiManager.FirstDevice, modules1);
            this.CreateModules(this.ComparisonGuiManager.SecondDevice, modules2);

            // Entry i of each padded list stands for the same slot. Slots that are empty on both
            // sides are left out, so a row appears only where at least one device has a real
            // module.
            for (int i = 0; i < modules1.Count; i++)
            {
                IModule module1 = modules1[i];
                IModule module2 = modules2[i];

                if (module1.IsEmpty == false || module2.IsEmpty == false)
                {
                    ModuleViewModel vm = new ModuleViewModel(module1, module2);
                    this.Modules.Add(vm);
                }
            }

            this.ShowTopologyNames();
        }

        private void CreateModules(IDevice device, ObservableCollection<IModule> currentModules)
        {
            var modules = device.Modules.OrderBy(p => p.ModuleIndex);

            // Slot numbering starts at 1 for all devices so both sides line up; index 0 is
            // always skipped.
            int index = 1;
            
            // Continuing the example with maxModules 7: the first device skips index 0 and then
            // adds empty slot 1, module 2, empty slots 3 and 4, module 5 and finally empty slot 6.
            // The second device adds module 1, empty slots 2 to 5 and module 6. That gives six
            // entries each.
            foreach (IModule module in modules)
            {
                if (module.ModuleIndex != 0)
                {
                    // Gaps are filled only before modules whose index is below MaxModuleIndex. A
                    // module at 65 or above is appended right after the previous entry.
                    while (index < module.ModuleIndex && module.ModuleIndex < MaxModuleIndex)
                    {
                        IModule currentModule = CreateEmptySlot(index);
                        currentModules.Add(currentModule);

                        index++;
                    }

                    currentModules.Add(module);

                    // The counter jumps to one past the module's own index rather than being
                    // incremented, so it stays correct when the gap loop did not run.
                    index = module.ModuleIndex + 1;
                }
            }

            // Tail padding up to maxModules gives the device with the lower highest index the same
            // trailing slots as the other device.
            if (this.maxModules > index)
            {
                for (; index < this.maxModules; index++)
                {
                    IModule module = CreateEmptySlot(index);
                    currentModules.Add(module);
                }
            }
        }

        /// <summary>
        /// A placeholder carries the slot index, the empty-module resource text as both name and
        /// description, and IsEmpty set. Initialize and ModuleViewModel tell placeholders apart
        /// from real modules by that flag.
        /// </summary>
        private static IModule CreateEmptySlot(int index)
        {
            return new Module { ModuleIndex = index, ModuleName = Resources.Msg_ComparisonModule_ModuleComparison_EmptyModule, ModuleDesc = Resources.Msg_ComparisonModule_ModuleComparison_EmptyModule, IsEmpty = true };
        }

        private void ShowTopologyNames()
        {
            // Each header combines the topology's file name with its device's station name, in the
            // form "file: station".
            string name1 = this.ComparisonGuiManager.FirstTopology.FileName;
            string name2 = this.ComparisonGuiManager.SecondTopology.FileName;

            this.FirstTopologyHeader = string.Format("{0}: {1}", name1, this.ComparisonGuiManager.FirstDevice.NameOfStation);
            this.SecondTopologyHeader = string.Format("{0}: {1}", name2, this.ComparisonGuiManager.SecondDevice.NameOfStation);
        }

        private void ModulesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Invoke is synchronous, so the code raising the collection change waits until the
            // full rebuild has run on the dialog's thread.
            this.dispatcher.Invoke(DispatcherPriority.Normal, new Action(this.Initialize));
        }

        private void Close()
        {
            // Handlers are detached before the window closes, so later module changes no longer
            // rebuild this dialog.
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(this.ComparisonGuiManager.FirstDevice.Modules, "CollectionChanged", this.ModulesCollectionChanged);
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(this.ComparisonGuiManager.SecondDevice.Modules, "CollectionChanged", this.ModulesCollectionChanged);

            this.OnCloseWindow();
        }
        #endregion
    }
}
