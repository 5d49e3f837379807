/*
 * Turns the one-byte input and output data items of an ASi module's qualifying submodules into
 * per-bit view models, groups them into per-slave containers, and keeps these in step with slave
 * status records from the device. CreateDataRepresentation builds one shared collection of slave
 * containers that three filtered views (data, connected addresses, available addresses) read. The
 * filters also preselect the first matching item, guarded by flags that UpdateSlaves clears before
 * refreshing. Records arrive through ProcessRecord: a two-byte record 2 reports the result of an
 * address change, and any other record 2 is slave info that sets each container's active flag,
 * IsAbSlave flag and bit visibility. The address dialog binds to this object, and SetAddress
 * passes the chosen source and target indices to the state machine, which GetRecords and
 * ProcessIoData then step forward.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Prism.Ioc;
using ModulesInterop.ModuleTemplates.ASiModule.AsiStates.Domain;
using ModulesInterop.ModuleTemplates.ASiModule.Utilities;
using ModulesInterop.ModuleTemplates.ASiModule.Views;
using Dorroro.Domain;
using Dorroro.Domain.Utils;
using Dorroro.EventLogging.Events;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common.Commands;

namespace ModulesInterop.ModuleTemplates.ASiModule.ViewModels
{
    /// <summary>
    /// Representing a ASI module
    /// </summary>
    public class ASiModuleViewModel : ModuleViewModelBase
    {
        /// <summary>
        /// Holding all data which is available
        /// </summary>
        ObservableCollection<ASiDataSetContainer> dataCollection;

        /// <summary>
        /// View of the available addresses
        /// </summary>
        ICollectionView availableAddresses;

        /// <summary>
        /// View of the connected addresses
        /// </summary>
        ICollectionView connectedAddresses;

        /// <summary>
        /// View of the data
        /// </summary>
        ICollectionView data;

        /// <summary>
        /// ViewSource for the available addresses
        /// </summary>
        CollectionViewSource availableAddressesViewSource;

        /// <summary>
        /// ViewSource for the connected addresses
        /// </summary>
        CollectionViewSource connectedAddressesViewSource;

        /// <summary>
        /// ViewSource for the data
        /// </summary>
        CollectionViewSource dataViewSource;

        /// <summary>
        /// Flag for identifying if the first element of the available addresses should
        /// be preselected.
        /// </summary>
        bool firstAddressItemSelected;

        /// <summary>
        /// Flag for identifying if the first element in the connected addresses sohuld be preselected.
        /// </summary>
        bool firstConnectedAddressItemSelected;

        /// <summary>
        /// Flag for identify if the first element of the array should
        /// be preselected.
        /// </summary>
        bool firstDataItemSelected;
        
        /// <summary>
        /// IO configuration types
        /// </summary>
        static readonly List<IOType[]> IoConfigurationTypes = new List<IOType[]>
        {
            new IOType[4], // 0
            new [] { IOType.In, IOType.In, IOType.In, IOType.Out }, // 1
            new [] { IOType.In, IOType.In, IOType.In, IOType.InOut }, // 2
            new [] { IOType.In, IOType.In, IOType.Out, IOType.Out }, // 3
            new [] { IOType.In, IOType.In, IOType.InOut, IOType.InOut }, // 4
            new [] { IOType.In, IOType.Out, IOType.Out, IOType.Out }, // 5
            new [] { IOType.In, IOType.InOut, IOType.InOut, IOType.InOut }, // 6
            new [] { IOType.InOut, IOType.InOut, IOType.InOut, IOType.InOut },
            new [] { IOType.Out, IOType.Out, IOType.Out, IOType.Out },
            new [] { IOType.Out, IOType.Out, IOType.Out, IOType.In },
            new [] { IOType.Out, IOType.Out, IOType.Out, IOType.InOut },
            new [] { IOType.Out, IOType.Out, IOType.In, IOType.In },
            new [] { IOType.Out, IOType.Out, IOType.InOut, IOType.InOut },
            new [] { IOType.Out, IOType.In, IOType.In, IOType.In },
            new [] { IOType.Out, IOType.InOut, IOType.InOut, IOType.InOut },
            new [] { IOType.Tri, IOType.Tri, IOType.Tri, IOType.Tri } // 15
        };

        /// <summary>
        /// Flag if the address dialog is already visible. Prevent multiple dialogs are displayed.
        /// </summary>
        bool isAddressDialogVisible;

        /// <summary>
        /// List of all DataSets (masters and slaves)
        /// </summary>
        List<ASiDataSetContainer> dataSets;

        /// <summary>
        /// State machine holding the state machine for the ASI module.
        /// </summary>
        IAsiStateMachine asiStateMachine;

        /// <summary>
        /// helper class for ASI
        /// </summary>
        AsiMessages asiMessages;

        /// <summary>
        /// Current state of AR
        /// </summary>
        bool lastArState;

        /// <summary>
        /// Storing the last configuration template, so that
        /// this template gets not sent te device again.
        /// This is a workaround for defect 6815
        /// </summary>
        bool asiAddressConfigurationSent;

        /// <summary>
        /// dispatcher for updating the ui in the running application threads
        /// </summary>
        Dispatcher dispatcher;

        /// <summary>
        /// Selected item of the available addresses
        /// </summary>
        ASiDataSetContainer newSelectedItem;

        /// <summary>
        /// Selected new text address
        /// </summary>
        string newTextAddress;

        /// <summary>
        /// Selected item of the connected addresses
        /// </summary>
        ASiDataSetContainer oldSelectedItem;

        /// <summary>
        /// SelectetTextAddress address
        /// </summary>
        string oldTextAddress;

        /// <summary>
        /// new address dialog
        /// </summary>
        SetAddressDialogView setAddressDialog;

        /// <summary>
        /// selected item in the list
        /// </summary>
        ASiDataSetContainer selectedItem;

        /// <summary>
        /// seleted item in the textbox
        /// </summary>
        string textAddress;

        /// <summary>
        /// Backing fields for the commands; the three dialog commands are created lazily by their
        /// getters, while onCommand is assigned in CreateDataRepresentation.
        /// </summary>
        RelayCommand setAddressDialogCommand;
        RelayCommand setAddressCommand;
        RelayCommand cancelCommand;
        RelayCommand onCommand;

        /// <summary>
        /// Builds nothing: dataCollection, the views, the state machine and the dispatcher stay
        /// null, so members that use them need the constructor that takes a module.
        /// </summary>
        public ASiModuleViewModel()
        {
        }

        public ASiModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category) : base(module, category)
        {
            // Runs after the base constructor has received module and category, because
            // CreateDataRepresentation reads Module and Module.Module.
            CreateDataRepresentation();
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public ICollectionView Data
        {
            get => data;
            // The notification matters because CreateDataViewModels replaces this view on every
            // rebuild, and listeners only learn of the new view through it.
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// Gets or sets the connected addresses.
        /// </summary>
        public ICollectionView ConnectedAddresses
        {
            get => connectedAddresses;
            set
            {
                connectedAddresses = value;
                OnPropertyChanged("ConnectedAddresses");
            }
        }

        /// <summary>
        /// Gets or sets the available addresses.
        /// </summary>
        public ICollectionView AvailableAddresses
        {
            get => availableAddresses;
            set
            {
                availableAddresses = value;
                OnPropertyChanged("AvailableAddresses");
            }
        }

        /// <summary>
        /// Gets or sets the text address.
        /// </summary>
        public string TextAddress
        {
            get => textAddress;
            set
            {
                // The value is stored before the length check, so a string over five characters
                // stays in the field when ArgumentException is thrown, and no PropertyChanged is
                // raised; a null value fails at Length.
                textAddress = value;
                if (textAddress.Length > 5)
                {
                    throw new ArgumentException("Invalid address!");
                }

                OnPropertyChanged("TextAddress");
            }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        public ASiDataSetContainer SelectedItem
        {
            get => selectedItem;
            set
            {
                // A null value throws and keeps the previous selection; AddDataSets and DataFilter
                // only pass non-null containers.
                if (value != null)
                {
                    selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }

                else
                {
                    throw new ArgumentException("Invalid address!");
                }
            }
        }

        /// <summary>
        /// Gets or sets the old text address.
        /// </summary>
        public string OldTextAddress
        {
            get => oldTextAddress;
            set
            {
                // Same rule as TextAddress: stored first, then rejected over five characters
                // without a notification.
                oldTextAddress = value;
                if (oldTextAddress.Length > 5)
                {
                    throw new ArgumentException("Invalid address!");
                }

                OnPropertyChanged("OldTextAddress");
            }
        }

        /// <summary>
        /// Gets or sets the old selected item.
        /// </summary>
        public ASiDataSetContainer OldSelectedItem
        {
            get => oldSelectedItem;
            set
            {
                // Null is rejected only while the address dialog is open; otherwise it clears the
                // source, which makes AvailableAddressesFilter hide every item.
                if (value == null && isAddressDialogVisible)
                {
                    throw new ArgumentException("Invalid address!");
                }

                oldSelectedItem = value;
                OnPropertyChanged("OldSelectedItem");
                // AvailableAddressesFilter depends on this selection (null hides all, a source
                // that is not an AB slave hides indices 32 and up), so the available list is
                // refiltered on each change. This also runs when ConnectedAddressesFilter
                // preselects, so AvailableAddresses must exist before the filters are attached.
                AvailableAddresses.Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the new text address.
        /// </summary>
        public string NewTextAddress
        {
            get => newTextAddress;
            set
            {
                newTextAddress = value;
                if (newTextAddress.Length > 5)
                {
                    throw new ArgumentException("Invalid address!");
                }

                OnPropertyChanged("NewTextAddress");
            }
        }

        /// <summary>
        /// Gets or sets the new selected item.
        /// </summary>
        public ASiDataSetContainer NewSelectedItem
        {
            get => newSelectedItem;
            set
            {
                // Null is rejected only while the dialog is visible, like OldSelectedItem; unlike
                // the text properties, the value is checked before it is stored.
                if (value == null && isAddressDialogVisible)
                {
                    throw new ArgumentException("Invalid address!");
                }

                newSelectedItem = value;
                OnPropertyChanged("NewSelectedItem");
            }
        }

        /// <summary>
        /// Gets or sets the on command.
        /// </summary>
        public RelayCommand OnCommand
        {
            get => onCommand;
            set
            {
                onCommand = value;
                OnPropertyChanged("OnCommand");
            }
        }

        /// <summary>
        /// Command to open the new address dialog view.
        /// </summary>
        public RelayCommand SetAddressDialogCommand
        {
            get
            {
                // Created on first read and reused, so every binding gets the same command
                // instance.
                if (setAddressDialogCommand == null)
                {
                    setAddressDialogCommand = new RelayCommand(p => ShowSetAddressDialog());
                }

                return setAddressDialogCommand;
            }
        }

        /// <summary>
        /// Command to set the address.
        /// </summary>
        public RelayCommand SetAddressCommand
        {
            get
            {
                if (setAddressCommand == null)
                {
                    setAddressCommand = new RelayCommand(p => SetAddress());
                }

                return setAddressCommand;
            }
        }

        /// <summary>
        /// Command to cancel the set address view action
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(p => CloseAddressDialog());
                }

                return cancelCommand;
            }
        }

        /// <summary>
        /// Gets the channel data representation.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>dataViewModel object</returns>
        public override IChannelViewModel GetChannelDataRepresentation(int index)
        {
            // Walks the sets in collection order and returns the first bit whose AbsoluteDataIndex
            // matches, or null when none does. Inputs and outputs of a set receive the same
            // absolute indices and GetBit checks inputs first, so the input view is the one
            // returned.
            ASiDataViewModel data = null;
            foreach (var singleData in dataCollection)
            {
                data = singleData.GetBit(index);
                if (data != null)
                {
                    break;
                }
            }

            return data;
        }

        /// <summary>
        /// Updates the slaves.
        /// </summary>
        /// <param name="slaveInfo">The slave info.</param>
        public void UpdateSlaves(byte[] slaveInfo)
        {
            // BeginInvoke queues the update on the captured dispatcher and returns at once, so
            // callers do not wait for the views to change.
            dispatcher.BeginInvoke(
                new Action(() => {
                    if (slaveInfo.Length == 0)
                    {
                        // An empty record leaves all flags and views untouched, including the
                        // preselection flags.
                        return;
                    }

                    foreach (var singleData in dataCollection)
                    {
                        // For a set with DataIndex d, the active flag is bit d % 8 of byte d / 8 +
                        // 2, and its code byte is at 10 + 2d. For d = 5 that is bit 5 of byte 2
                        // and code byte 20; for d = 33, bit 1 of byte 6 and code byte 76.
                        var byteRepresentation = (singleData.DataIndex / 8) + 2;
                        var offsetRepresentation = singleData.DataIndex % 8;

                        var slaveInfoData = 10 + (singleData.DataIndex * 2);
                        if (slaveInfoData >= slaveInfo.Length)
                        {
                            // Sets whose code byte lies past the end of the record keep their
                            // previous flags and visibility.
                            continue;
                        }

                        var ioCode = slaveInfo[slaveInfoData];
                        // The high nibble selects a row of IoConfigurationTypes; a nibble ranges
                        // from 0 to 15, which matches the sixteen rows of the table.
                        var addressTypeCode = (int) ioCode >> 4;

                        if (singleData.DataIndex == 0)
                        {
                            // Index 0 takes its active flag from the code byte instead of the
                            // bitmap: it is active unless the high nibble is 0xF, and its bit
                            // visibility is not updated.
                            singleData.IsSlaveActive = addressTypeCode != 0xF;
                        }

                        else
                        {
                            if (slaveInfo.Length > byteRepresentation)
                            {
                                singleData.IsSlaveActive =
                                    GetBitData(slaveInfo[byteRepresentation], offsetRepresentation);
                                // Visibility is recomputed only for sets whose byte is present in
                                // the bitmap.
                                UpdateIO(addressTypeCode, singleData);
                            }
                        }

                        // Set for every set that got this far, including index 0: true when the
                        // low nibble of the code byte is 0xA.
                        singleData.IsAbSlave = (ioCode & 0xF) == 0xA;
                    }

                    // Clearing these flags makes the filters preselect the first visible item
                    // again during the refreshes below. The address flags are kept while the
                    // address dialog is open.
                    if (!isAddressDialogVisible)
                    {
                        firstAddressItemSelected = false;
                        firstConnectedAddressItemSelected = false;
                    }
                    firstDataItemSelected = false;

                    // Refreshing reruns all three filters over the new flags. While the dialog is
                    // closed, the ConnectedAddresses refresh preselects OldSelectedItem, whose
                    // setter already refreshes AvailableAddresses before the explicit refresh that
                    // follows.
                    Data.Refresh();
                    ConnectedAddresses.Refresh();
                    AvailableAddresses.Refresh();
                }
                ));
        }

        /// <summary>
        /// Updates the IO directions
        /// </summary>
        /// <param name="ioCode">
        /// The io code.
        /// </param>
        /// <param name="container">
        /// The container.
        /// </param>
        void UpdateIO(int ioCode, ASiDataSetContainer container)
        {
            // ioCode is the high nibble of the slave's code byte. For example, code 3 gives {In,
            // In, Out, Out}, so input bits with DataIndex 1 and 2 and output bits 3 and 4 become
            // visible.
            var ioCodes = IoConfigurationTypes[ioCode];
            UpdateIoInputs(container, ioCodes);
            UpdateIoOutputs(container, ioCodes);
        }

        /// <summary>
        /// Updates the IO outputs.
        /// </summary>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="ioCodes">
        /// The io codes.
        /// </param>
        static void UpdateIoOutputs(ASiDataSetContainer container, IOType[] ioCodes)
        {
            foreach (var outputData in container.OutputDataContainers)
            {
                // Each bit's DataIndex (1 to 4, as set by ASiDataContainer) minus one picks its
                // position in the four-entry row.
                var leftIsSet = ioCodes[outputData.LeftBit.DataIndex - 1];
                var rightIsSet = ioCodes[outputData.RightBit.DataIndex - 1];

                // Both bits are hidden first, so a slave whose configuration changed loses bits
                // that no longer apply.
                outputData.LeftBit.IsVisible = false;
                outputData.RightBit.IsVisible = false;

                if (leftIsSet == IOType.Out || leftIsSet == IOType.InOut)
                {
                    outputData.LeftBit.IsVisible = true;
                }

                if (rightIsSet == IOType.Out || rightIsSet == IOType.InOut)
                {
                    outputData.RightBit.IsVisible = true;
                }

                // For sets with DataIndex above 31, the output right bit of the second pair
                // (position 3) stays hidden whatever the row says.
                if (container.DataIndex > 31 && outputData.RightBit.DataIndex - 1 == 3)
                {
                    outputData.RightBit.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Updates the IO inputs.
        /// </summary>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="ioCodes">
        /// The io codes.
        /// </param>
        static void UpdateIoInputs(ASiDataSetContainer container, IOType[] ioCodes)
        {
            foreach (var dataContainer in container.InputDataContainers)
            {
                // Same indexing as for the outputs, but an input bit shows for In or InOut.
                var leftIsSet = ioCodes[dataContainer.LeftBit.DataIndex - 1];
                var rightIsSet = ioCodes[dataContainer.RightBit.DataIndex - 1];

                dataContainer.LeftBit.IsVisible = false;
                dataContainer.RightBit.IsVisible = false;

                if (leftIsSet == IOType.In || leftIsSet == IOType.InOut)
                {
                    dataContainer.LeftBit.IsVisible = true;
                }

                if (rightIsSet == IOType.In || rightIsSet == IOType.InOut)
                {
                    dataContainer.RightBit.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Creates the data representation.
        /// </summary>
        public override void CreateDataRepresentation()
        {
            // Cleared so that the first IsAREstablished notification that reports true restarts
            // the state machine.
            lastArState = false;

            asiMessages = new AsiMessages(Module);

            // Weak subscription, so the state manager's event does not keep this view model alive.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                Module.StateManager, "PropertyChanged", StateManagerIsAREstablishedChanged);
            asiStateMachine = new AsiStateMachine();

            IsExpandable = true;

            OnCommand = new RelayCommand(p => SwitchOn());

            // Captures the dispatcher of the thread running this method; UpdateSlaves and the
            // state manager handlers later marshal work onto it.
            dispatcher = Dispatcher.CurrentDispatcher;

            CreateDataViewModels();
            // Registered after the first build; each later IODataInfo change rebuilds the
            // collection and views from scratch.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                Module.Module, "PropertyChanged", Module_PropertyChanged);
        }

        bool DataFilter(object item)
        {
            var containerItem = item as ASiDataSetContainer;
            // Index 0 and inactive slaves are never shown. The first passing item becomes
            // SelectedItem once per refresh cycle, until UpdateSlaves clears
            // firstDataItemSelected.
            if (containerItem != null && containerItem.DataIndex != 0 && containerItem.IsSlaveActive)
            {
                if (!firstDataItemSelected)
                {
                    firstDataItemSelected = true;
                    SelectedItem = containerItem;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Side effect: the first active slave, including index 0, is preselected as the source
        /// address once per refresh cycle while the address dialog is closed.
        /// </summary>
        bool ConnectedAddressesFilter(object item)
        {
            var containerItem = item as ASiDataSetContainer;
            if (containerItem != null && containerItem.IsSlaveActive)
            {
                // The flag stays set until UpdateSlaves clears it, so a refresh in between keeps
                // the current source.
                if (!firstConnectedAddressItemSelected)
                {
                    firstConnectedAddressItemSelected = true;
                    OldTextAddress = containerItem.Address;
                    OldSelectedItem = containerItem;
                }

                return true;
            }

            return false;
        }

        bool AvailableAddressesFilter(object item)
        {
            var containerItem = item as ASiDataSetContainer;

            if (containerItem == null)
            {
                return false;
            }

            // Only inactive slaves are offered as targets, and none until a source is selected.
            if (containerItem.IsSlaveActive)
            {
                return false;
            }

            if (OldSelectedItem == null)
            {
                return false;
            }

            // Indices 32 and above are offered only when the selected source is an AB slave.
            if (!OldSelectedItem.IsAbSlave && containerItem.DataIndex >= 32)
            {
                return false;
            }

            if (containerItem.DataIndex == 0 && containerItem.IsSlaveActive && containerItem.DataIndex == 0)
            {
                return false;
            }

            // The first passing item is preselected as the target once, until UpdateSlaves clears
            // the flag while the dialog is closed.
            if (!firstAddressItemSelected)
            {
                firstAddressItemSelected = true;
                NewTextAddress = containerItem.Address;
                NewSelectedItem = containerItem;
            }

            return true;
        }

        void CreateDataViewModels()
        {
            // All three views share one collection, and each has its own filter and current item.
            dataCollection = new ObservableCollection<ASiDataSetContainer>();
            dataViewSource = new CollectionViewSource
            {
                Source = dataCollection
            };

            Data = dataViewSource.View;

            availableAddressesViewSource = new CollectionViewSource
            {
                Source = dataCollection
            };
            connectedAddressesViewSource = new CollectionViewSource
            {
                Source = dataCollection
            };

            AvailableAddresses = availableAddressesViewSource.View;
            ConnectedAddresses = connectedAddressesViewSource.View;

            // Attaching a filter refreshes the view; the collection is still empty here, so the
            // filters act on items as they are added below.
            Data.Filter = DataFilter;
            AvailableAddresses.Filter = AvailableAddressesFilter;
            ConnectedAddresses.Filter = ConnectedAddressesFilter;

            // Reset on every rebuild, but it accumulates across the submodules handled in the loop
            // below.
            dataSets = new List<ASiDataSetContainer>();

            foreach (var submodule in Module.Module.Submodules)
            {
                // Only submodules whose input and output sizes are both 1 are used, and from each
                // only its first input and output data items.
                if (submodule.IoDataInfo.InputDataSize != 1 || submodule.IoDataInfo.OutputDataSize != 1)
                {
                    continue;
                }

                AddDataViewModels(submodule.IoDataInfo.Input.First(), submodule.IoDataInfo.Output.First());
                // AddDataSets adds every container collected in dataSets so far, sorted by
                // DataIndex.
                AddDataSets();
            }
        }

        private void Module_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IODataInfo")
            {
                // A new IODataInfo replaces the collection and all three views; the Data,
                // AvailableAddresses and ConnectedAddresses setters notify listeners.
                CreateDataViewModels();
            }
        }

        void SwitchOn()
        {
            foreach (var singleModuleInfo in dataCollection)
            {
                foreach (var container in singleModuleInfo.OutputDataContainers)
                {
                    // Each assignment writes the bit into the output item's byte array and logs a
                    // change event through ASiDataViewModel, even when the bit was already set.
                    container.RightBit.DataValue = true;
                    container.LeftBit.DataValue = true;
                }
            }
        }

        void AddDataViewModels(DataItem inputDataItem, DataItem outputDataItem)
        {
            AddDataItemAsBits(inputDataItem, outputDataItem);
        }

        void AddDataSets()
        {
            // Sorting puts containers in address order, since AddDataItemAsBits creates them as 1,
            // 0, 3, 2, 5, 4 and so on. A container with DataIndex 32 is never added.
            foreach (var containerItem in dataSets.OrderBy(p => p.DataIndex))
            {
                if (containerItem.DataIndex == 32)
                {
                    continue;
                }

                dataCollection.Add(containerItem);
            }

            if (dataCollection.Count > 0)
            {
                // Preselects the first container; TextAddress throws if its address is longer than
                // five characters.
                TextAddress = dataCollection.FirstOrDefault().Address;
                SelectedItem = dataCollection.FirstOrDefault();
            }
        }

        /// <summary>
        /// Adds the data item representation.
        /// </summary>
        /// <param name="inputDataItem">The input data item.</param>
        /// <param name="outputDataItem">The output data item.</param>
        void AddDataItemAsBits(DataItem inputDataItem, DataItem outputDataItem)
        {
            // localDataIndex alternates between 1 and 2, and ASiDataContainer turns these into the
            // bit DataIndex pairs 1, 2 and 3, 4, the positions used against IoConfigurationTypes.
            var localDataIndex = 1;
            var inputContainer = new ASiDataContainer(localDataIndex);
            var outputContainer = new ASiDataContainer(localDataIndex);

            var currentDataIndex = 1;
            // Set indices run 1, 0, 3, 2 and so on. Set 1 gets address "1(A)", and a set with
            // index 33 would get "1B".
            var currentContainer = new ASiDataSetContainer(currentDataIndex);

            // swap bits
            for (var dataValue = inputDataItem.Length - 1; dataValue >= 0; dataValue--)
            {
                // Each byte, from last to first, is split into bits 0 to 7, and every bit gets an
                // input view and an output view with the same byte and bit offset.
                for (var bitOffset = 0; bitOffset < 8; bitOffset++)
                {
                    // left in
                    var viewModel = new ASiDataViewModel(inputDataItem, bitOffset, dataValue, false, Module); // left in
                    var oViewModel = new ASiDataViewModel(outputDataItem, bitOffset, dataValue, true, Module); // left out
                    inputContainer.AddData(viewModel);
                    outputContainer.AddData(oViewModel);

                    // push result
                    if (!inputContainer.IsEmpty)
                    {
                        // A pair is pushed after every second bit. AddInputData stamps the set's
                        // address and gives each bit AbsoluteDataIndex = DataIndex + (set index -
                        // 1) * 8, so in set 3 the bits of the second pair get 19 and 20.
                        currentContainer.AddInputData(inputContainer);
                        currentContainer.AddOutputData(outputContainer);
                        // (1 % 2) + 1 = 2 and (2 % 2) + 1 = 1, so the pair position toggles.
                        localDataIndex = (localDataIndex % 2) + 1;
                        inputContainer = new ASiDataContainer(localDataIndex);
                        outputContainer = new ASiDataContainer(localDataIndex);
                    }

                    // push result
                    if (currentContainer.IsEmpty)
                    {
                        // A set is complete after two pairs, that is four bits: bits 0 to 3 of a
                        // byte go to an odd index and bits 4 to 7 to the even index below it.
                        continue;
                    }

                    dataSets.Add(currentContainer);
                    // From an odd index the next is one lower, and from an even index three
                    // higher: 1, 0, 3, 2, 5, 4.
                    if (currentDataIndex % 2 == 0)
                    {
                        currentDataIndex += 3;
                    }
                    else
                    {
                        currentDataIndex--;
                    }

                    currentContainer = new ASiDataSetContainer(currentDataIndex);
                }
            }
        }

        bool GetBitData(byte byteData, int bitOffset)
        {
            // Masks the bit and shifts it down to position 0. For byte 0x24 and offset 5, the mask
            // leaves 0x20, and the shift gives 1, so the result is true.
            var value = (byte) (byteData & (byte) (1 << bitOffset));
            var result = value >> bitOffset;

            return result == 1;
        }

        public void ShowSetAddressDialog()
        {
            // Only one dialog at a time; a request while one is open does nothing.
            if (isAddressDialogVisible)
            {
                return;
            }

            // The view comes from the module's container, and its DataContext is this view model,
            // so its bindings read and write the address properties and commands here.
            setAddressDialog = Module.Container.Resolve<SetAddressDialogView>();
            // Any State change of the state manager closes the dialog; this handler removes itself
            // on the first such change.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                Module.StateManager, "PropertyChanged", StateManagerPropertyChanged);
            setAddressDialog.Owner = Application.Current.MainWindow;
            setAddressDialog.DataContext = this;
            setAddressDialog.Closed += SetAddressDialogClosed;
            // Show returns without waiting for the window to close, so the flag is set once the
            // window is open and cleared again by SetAddressDialogClosed.
            setAddressDialog.Show();
            isAddressDialogVisible = true;
        }

        public void SetAddressDialogClosed(object sender, EventArgs e)
        {
            isAddressDialogVisible = false;
        }

        void StateManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "State")
            {
                return;
            }

            // Invoke runs the close on the captured dispatcher and blocks the raising thread until
            // it finishes.
            dispatcher.Invoke(new Action(() => {
                CloseAddressDialog();
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(
                    Module.StateManager, "PropertyChanged", StateManagerPropertyChanged);
            }));
        }

        void StateManagerIsAREstablishedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsAREstablished")
            {
                return;
            }

            dispatcher.Invoke(
                new Action(() => {
                    // Only a change from false to true restarts the state machine. Repeated true
                    // notifications are ignored until a false one resets lastArState.
                    if (Module.StateManager.IsAREstablished && !lastArState)
                    {
                        lastArState = true;

                        // restart state machine if AR is established
                        asiStateMachine.SetStartState();
                    }

                    else if (!Module.StateManager.IsAREstablished)
                    {
                        lastArState = false;
                    }
                }
                ));
        }

        void CloseAddressDialog()
        {
            // Does nothing if no dialog has been created yet.
            setAddressDialog?.Close();
        }

        public void SetAddress()
        {
            // The dialog closes first. Nothing is sent unless both a source and a target are
            // selected.
            CloseAddressDialog();
            if (OldSelectedItem != null && NewSelectedItem != null)
            {
                // The byte casts keep the low eight bits of each DataIndex.
                asiStateMachine.SetRecords(Module, (byte) OldSelectedItem.DataIndex,
                    (byte) NewSelectedItem.DataIndex);
            }
        }

        /// <inheritdoc />
        public override List<IModuleRecord> GetRecords()
        {
            // Records are taken from the current state before the machine advances, so each call
            // returns that state's records and then moves on.
            var records = asiStateMachine.GetRecords(Module);
            asiStateMachine.SetNextState();
            return records;
        }

        public override void ProcessRecord(int recordIndex, byte[] recordData)
        {
            // Only record 2 is handled; a two-byte payload is the result of an address change, and
            // any other length is slave info.
            if (recordIndex != 2)
            {
                return;
            }

            if (recordData.Length == 2)
            {
                var result = BitConverter.ToUInt16(
                    recordData.ReadBytes(0, recordData.Length)
                        .GetReversed(), 0);
                // Zero reports success and restarts monitoring; any other code is passed to the
                // error message.
                if (result != 0)
                {
                    asiMessages.ShowAsiModuleAddressError(result);
                }
                else
                {
                    asiMessages.ShowAsiModuleAddressSuccess();

                    // restart monitoring
                    asiStateMachine.SetStartState();
                }
            }

            else
            {
                // Slave info is applied asynchronously on the dispatcher through UpdateSlaves.
                UpdateSlaves(recordData);
            }
        }

        /// <inheritdoc />
        public override void ProcessIoData(byte[] ioData)
        {
            if (ioData.Any())
            {
                // Only the last byte of the IO data drives the state machine; empty data leaves it
                // in its current state.
                asiStateMachine.SetNextState(ioData.Last());
            }
        }
    }
}
