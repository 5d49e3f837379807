/*
 * Builds and maintains the bit-level layout of a digital IO module for display. Every input and
 * output bit of the module's submodules becomes a DigitalDataViewModel, the bits are paired into
 * DigitalDataContainers, and those containers are packed into DigitalDataSetContainers exposed
 * through Data, StatusData and the flat DataTwoViewModels list. CreateDataViewModels creates the
 * bits, groups them into lists of up to four containers, lets device-specific passes re-pair them,
 * and then fills Data and StatusData. allData keeps every bit from the last full rebuild and feeds
 * AddIoDataSets when the module's IOTypes change, while an IODataInfo change on the underlying
 * module rebuilds everything. Fixed device IDs and ident-number lists from ExtraTreatment choose
 * the ordering, limiting and status handling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism;
using ModulesInterop.Extensions;
using Dorroro.Common;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common;
using Dorroro.Utilities;
using Velteza.Services;

namespace ModulesInterop.ModuleTemplates.DigitalModule.ViewModels
{
    public class DigitalModuleViewModel : ModuleViewModelBase
    {
        private ObservableCollection<DigitalDataSetContainer> data;
        /// <summary>
        /// Every bit view model created since the last full rebuild, including bits later moved to
        /// status or cleared from DataViewModels; AddIoDataSets rebuilds the IO-type layout from
        /// it.
        /// </summary>
        private ObservableCollection<DigitalDataViewModel> allData;
        /// <summary>
        /// Containers shown in StatusData instead of Data: the first-created group of a manual
        /// relay, and containers split off in GroupDataViewModels when IsEt200SNamur is true.
        /// </summary>
        private ObservableCollection<DigitalDataContainer> statusContainers;
        /// <summary>
        /// Working list of bits in creation order that the grouping and reordering passes read;
        /// ResolveManualRelayStatus clears it and AddIoDataSets refills it with one bit per IO
        /// type.
        /// </summary>
        private ObservableCollection<DigitalDataViewModel> dataViewModels;
        private ObservableCollection<DigitalDataContainer> dataTwoViewModels;
        /// <summary>
        /// Lists of up to four containers each, filled by GroupDataViewModels and possibly replaced
        /// by ChangeOrder or ChangeOrderEt200Al; AddDataSets turns each list into set containers in
        /// Data.
        /// </summary>
        private List<List<DigitalDataContainer>> dataSets;

        /// <summary>
        /// Set by CreateDataViewModels from the ident-number lists and read by AddDataItemAsBits,
        /// where true keeps only bit offsets 0 to 3 of that direction.
        /// </summary>
        private bool limitOutputs;
        private bool limitInputs;

        public DigitalModuleViewModel()
        {
        }

        public DigitalModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
            : base(module, category)
        {
            CreateDataRepresentation();
        }

        public ObservableCollection<DigitalDataSetContainer> Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        private ObservableCollection<DigitalDataSetContainer> statusData;

        public ObservableCollection<DigitalDataSetContainer> StatusData
        {
            get { return statusData; }
            set
            {
                statusData = value;
                OnPropertyChanged("StatusData");
            }
        }
        public ObservableCollection<DigitalDataViewModel> DataViewModels
        {
            get { return dataViewModels; }
            set
            {
                dataViewModels = value;
                OnPropertyChanged("DataViewModels");
            }
        }

        public ObservableCollection<DigitalDataContainer> DataTwoViewModels
        {
            get { return dataTwoViewModels; }
            set
            {
                dataTwoViewModels = value;
                OnPropertyChanged("DataTwoViewModels");
            }
        }

        public bool IsIoLink => ExtraTreatment.IoLinkMasterModuleIdentNumbers.Contains(Module.ModuleIdentNumber);
        /// <summary>
        /// IsNamur makes CreateInputDataSets give view models only to the first input item, and
        /// IsEt200SNamur sends some containers to status in GroupDataViewModels.
        /// </summary>
        public bool IsNamur => Module.ModuleIdentNumber == 7156u || Module.ModuleIdentNumber == 19779u;
        public bool IsEt200SNamur => Module.ModuleIdentNumber == 7156u;
        /// <summary>
        /// Makes ResolveManualRelayStatus move the first-created group of bits into the status
        /// area.
        /// </summary>
        public bool IsManualRelay => Module.ModuleIdentNumber == 2741u;

        /// <summary>
        /// Finds the bit for a zero-based channel index by walking every pair in Data and stops
        /// after the first pair whose left or right index matches; returns null when nothing
        /// matches.
        /// </summary>
        public override IChannelViewModel GetChannelDataRepresentation(int index)
        {
            DigitalDataViewModel digitalDataViewModel = null;
            int dataContainerLeftIndex = 0;
            int dataContainerRightIndex = 0;
            var stop = false;

            foreach (DigitalDataSetContainer dataSetContainer in Data)
            {
                if (stop)
                {
                    break;
                }

                foreach (DigitalDataContainer dataContainer in dataSetContainer.DataContainers)
                {
                    if (stop)
                    {
                        break;
                    }

                    DigitalDataViewModel leftDataViewModel = dataContainer.LeftBit;
                    DigitalDataViewModel rightDataViewModel = dataContainer.RightBit;

                    if (leftDataViewModel != null && rightDataViewModel != null)
                    {
                        if (ExtraTreatment.DioModuleIdentNumbers.Contains(Module.ModuleIdentNumber))
                        {
                            // DataIndex is one-based, so DataIndex 3 matches channel 2.
                            dataContainerLeftIndex = leftDataViewModel.DataIndex - 1;
                            dataContainerRightIndex = rightDataViewModel.DataIndex - 1;
                        }
                        else
                        {
                            dataContainerLeftIndex = leftDataViewModel.AbsoluteDataIndex;
                            dataContainerRightIndex = rightDataViewModel.AbsoluteDataIndex;
                        }
                    }

                    if (dataContainerLeftIndex == index)
                    {
                        digitalDataViewModel = dataContainer.LeftBit;
                        stop = true;
                    }

                    // Checked after the left bit, so the right bit wins when both indices equal
                    // the requested one.
                    if (dataContainerRightIndex == index)
                    {
                        digitalDataViewModel = dataContainer.RightBit;
                        stop = true;
                    }
                }
            }

            return digitalDataViewModel;
        }

        /// <summary>
        /// Builds the layout, then listens weakly so the subscriptions do not keep this view model
        /// alive: IODataInfo on Module.Module rebuilds everything, IOTypes on Module only regroups
        /// by IO type.
        /// </summary>
        public override void CreateDataRepresentation()
        {
            IsExpandable = true;
            CreateDataViewModels();
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Module.Module, "PropertyChanged", Module_PropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Module, "PropertyChanged", IOCheckerModule_PropertyChanged);
        }

        /// <summary>
        /// Resets every collection, including allData and statusContainers, then creates bits,
        /// fills Data and fills StatusData; the three final calls must run in this order because
        /// each reads what the previous one produced.
        /// </summary>
        private void CreateDataViewModels()
        {
            DataViewModels = new ObservableCollection<DigitalDataViewModel>();
            DataTwoViewModels = new ObservableCollection<DigitalDataContainer>();

            Data = new ObservableCollection<DigitalDataSetContainer>();
            StatusData = new ObservableCollection<DigitalDataSetContainer>();
            dataSets = new List<List<DigitalDataContainer>>();
            statusContainers = new ObservableCollection<DigitalDataContainer>();
            allData = new ObservableCollection<DigitalDataViewModel>();

            if (ExtraTreatment.IoLinkMasterModuleIdentNumbers.Contains(Module.ModuleIdentNumber))
            {
                limitOutputs = true;
            }

            // The checks run in sequence, so a later list overrides an earlier one; a module in
            // the 4DIO4DO list ends with only its inputs limited.
            if (ExtraTreatment.Et200pro4DIOModuleIdentNumbers.Contains(Module.ModuleIdentNumber))
            {
                limitInputs = true;
                limitOutputs = true;
            }

            if (ExtraTreatment.Et200pro4DIO4DOModuleIdentNumbers.Contains(Module.ModuleIdentNumber))
            {
                limitInputs = true;
                limitOutputs = false;
            }

            CreateDataSets();
            AddDataSets();
            AddStatusSets();
        }

        /// <summary>
        /// Device ID 770 creates outputs before inputs, all other devices inputs before outputs.
        /// ResolveManualRelayStatus sits between the two, so for a manual relay the direction
        /// created first becomes status and only the second reaches Data. ModuleInOut ends as the
        /// direction of the last item created.
        /// </summary>
        private void CreateDataSets()
        {
            var dataItemIndex = 0;

            if (770 == Module.Device.DeviceID)
            {
                dataItemIndex = this.CreateOutputDataSets(dataItemIndex);
                this.ResolveManualRelayStatus();
                dataItemIndex = this.CreateInputDataSets(dataItemIndex);
            }
            else
            {
                dataItemIndex = this.CreateInputDataSets(dataItemIndex);
                this.ResolveManualRelayStatus();
                dataItemIndex = this.CreateOutputDataSets(dataItemIndex);
            }
        }

        /// <summary>
        /// Creates bits for every item GetDigitalInputsWithoutQI returns for each submodule.
        /// Devices in ET200ReorderDevices walk each submodule's items back to front: with three
        /// items, i takes 2, 1, 0.
        /// </summary>
        private int CreateInputDataSets(int index)
        {
            int i = index;
            foreach (Submodule submodule in Module.Module.Submodules)
            {
                var submoduleDataItems = submodule.GetDigitalInputsWithoutQI();
                for (int subIndex = 0; subIndex < submoduleDataItems.Count; subIndex++)
                {
                    if (ExtraTreatment.ET200ReorderDevices.Contains(Module.Device.DeviceID))
                    {
                        i = submoduleDataItems.Count - subIndex - 1;
                    }
                    else
                    {
                        i = subIndex;
                    }

                    if (submoduleDataItems.Any() && submoduleDataItems.Count > i)
                    {
                        CreateBitDataItems(submoduleDataItems[i]);

                        // Bit items are still created for every input item, but for Namur modules
                        // only the item at position 0 gets view models.
                        if (IsNamur)
                        {
                            if (i == 0)
                            {
                                AddDataViewModels(submoduleDataItems[i], false);
                            }
                        }
                        else
                        {
                            AddDataViewModels(submoduleDataItems[i], false);
                        }
                    }

                    ModuleInOut = IoTestModuleInOut.In;
                }
            }
            // Returns the last position used, not a running count.
            return i;
        }

        /// <summary>
        /// Creates bits for OutputDataSize items per submodule from IoDataInfo.Output, which must
        /// hold at least that many entries. Reordered devices count back from Output.Count: with
        /// Count 4 and OutputDataSize 2, i takes 3 then 2.
        /// </summary>
        private int CreateOutputDataSets(int index)
        {
            int i = index;
            foreach (Submodule submodule in Module.Module.Submodules)
            {
                for (int subIndex = 0; subIndex < submodule.IoDataInfo.OutputDataSize; subIndex++)
                {
                    if (ExtraTreatment.ET200ReorderDevices.Contains(Module.Device.DeviceID))
                    {
                        i = submodule.IoDataInfo.Output.Count - subIndex - 1;
                    }
                    else
                    {
                        i = subIndex;
                    }

                    CreateBitDataItems(submodule.IoDataInfo.Output[i]);
                    AddDataViewModels(submodule.IoDataInfo.Output[i], true);

                    ModuleInOut = IoTestModuleInOut.Out;
                }
            }
            return i;
        }

        /// <summary>
        /// Only for device ID 769. A data item with no bit items yet gets as many as
        /// GetEt200SBitDataItems returns for the selected virtual submodule's order number, with
        /// offsets from 0 upward. Items that already have bit items are left alone, so a rebuild
        /// adds no duplicates, and AddDataViewModels then takes the bit-item path for them.
        /// </summary>
        private void CreateBitDataItems(DataItem dataItem)
        {
            if (Module.Device.DeviceID == 769)
            {
                var numberOfBitDataItems = ExtraTreatment.GetEt200SBitDataItems(Module.SelectedVirtualSubmodule.OrderNumber);

                if (dataItem.BitDataItems.Count == 0)
                {
                    for (var index = 0; index < numberOfBitDataItems; index++)
                    {
                        var bitDataItem = new BitDataItem
                        {
                            BitOffset = index
                        };
                        dataItem.BitDataItems.Add(bitDataItem);
                    }
                }
            }
        }

        /// <summary>
        /// Only runs with at least one IO type, which also keeps the modulo in AddIoDataSets from
        /// dividing by zero. StatusData and allData stay as they are; the bits are taken from
        /// allData, not from a new scan of the submodules.
        /// </summary>
        private void UpdateIoTypes()
        {
            if (Module.IOTypes.Count > 0)
            {
                Data = new ObservableCollection<DigitalDataSetContainer>();
                DataViewModels = new ObservableCollection<DigitalDataViewModel>();
                DataTwoViewModels = new ObservableCollection<DigitalDataContainer>();
                AddIoDataSets();
            }
        }

        /// <summary>
        /// Groups the bits created so far, moves the first data set into the status containers
        /// and clears all data sets and those bits, so AddDataSets groups only the bits created
        /// afterwards.
        /// </summary>
        private void ResolveManualRelayStatus()
        {
            if (IsManualRelay)
            {
                GroupDataViewModels();
                // GroupDataViewModels always adds a list first, so this list exists; only its
                // containers reach status, and every later list is dropped by the Clear below.
                var firstOrDefault = dataSets.FirstOrDefault();

                if (firstOrDefault != null)
                {
                    var data = firstOrDefault;

                    foreach (var dataViewModel in data)
                    {
                        statusContainers.Add(dataViewModel);
                    }

                    dataSets.Clear();
                    // allData still holds these bits, so AddIoDataSets can place them later.
                    DataViewModels.Clear();
                }
            }
        }

        void IOCheckerModule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IOTypes")
            {
                UpdateIoTypes();
            }
        }

        /// <summary>
        /// Any IODataInfo change discards every collection, including status containers, and
        /// rebuilds from the submodules; the subscriptions themselves stay in place.
        /// </summary>
        void Module_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IODataInfo")
            {
                CreateDataViewModels();
            }
        }

        /// <summary>
        /// Uses the item's own bit items when it has any, as CreateBitDataItems gives device 769
        /// items; otherwise one bit per bit of the item's data type length.
        /// </summary>
        private void AddDataViewModels(DataItem dataItem, bool isOutput)
        {
            if (dataItem.BitDataItems.Count > 0)
            {
                AddBitDataItems(dataItem, isOutput);
            }
            else
            {
                AddDataItemAsBits(dataItem, isOutput);
            }
        }

        /// <summary>
        /// The passes must run in this order: GroupDataViewModels sets AbsoluteDataIndex and
        /// ByteIndex, which ChangeOrder and ChangeOrderEt200Al read, and either of them may replace
        /// dataSets. Lists are walked from last to first, or from first to last when ChangeOrder
        /// paired the bits; ChangeOrderEt200Al inserts each list at the front, so the backward walk
        /// restores its creation order.
        /// </summary>
        private void AddDataSets()
        {
            GroupDataViewModels();
            var sameMRecord = ChangeOrder();
            ChangeOrderEt200Al();
            DataTwoViewModels = new ObservableCollection<DigitalDataContainer>();
            DigitalDataSetContainer digitalDataSetContainer;
            for (int index = dataSets.Count - 1; index >= 0; index--)
            {
                var i = index;
                if (sameMRecord)
                {
                    i = dataSets.Count - index - 1;
                }

                // Set numbering continues across lists from Data.Count + 1: after three sets the
                // next is 4.
                digitalDataSetContainer = new DigitalDataSetContainer(Data.Count + 1);

                foreach (DigitalDataContainer dataContainer in dataSets[i])
                {
                    // A set is closed and added to Data as soon as it stops reporting IsEmpty,
                    // before the next pair goes in; each pair also goes into the flat
                    // DataTwoViewModels list.
                    if (!digitalDataSetContainer.IsEmpty)
                    {
                        Data.Add(digitalDataSetContainer);
                        digitalDataSetContainer = new DigitalDataSetContainer(Data.Count + 1);
                    }

                    digitalDataSetContainer.AddData(dataContainer);
                    DataTwoViewModels.Add(dataContainer);
                }

                // Adds the last, possibly empty, set of this list unless it was already added
                // above.
                if (!Data.Contains(digitalDataSetContainer))
                {
                    Data.Add(digitalDataSetContainer);
                }
            }
        }

        /// <summary>
        /// Numbers the bits by byte and pairs them in order. Bytes are counted down: with 16 bits,
        /// currentByteIndex starts at 1, so the first eight bits get AbsoluteDataIndex 8 to 15 and
        /// ByteIndex 1, and the next eight get 0 to 7 and ByteIndex 0.
        /// </summary>
        private void GroupDataViewModels()
        {
            var dataContainersCounter = 1;
            var dataContainer = new DigitalDataContainer(dataContainersCounter);
            var container = new List<DigitalDataContainer>();
            // Added before any check, so dataSets gains an empty list even when there are no bits.
            dataSets.Add(container);
            int byteIndexCounter = 0;
            int currentByteIndex = Math.Max(DataViewModels.Count / 8 - 1, 0);

            if (this.DataViewModels.Any())
            {
                bool isOutput = this.DataViewModels[0].IsOutput;
                foreach (DigitalDataViewModel dataViewModel in DataViewModels)
                {
                    dataViewModel.AbsoluteDataIndex = byteIndexCounter + currentByteIndex * 8;
                    dataViewModel.ByteIndex = currentByteIndex;
                    byteIndexCounter++;

                    if (byteIndexCounter % 8 == 0)
                    {
                        currentByteIndex--;
                        byteIndexCounter = 0;
                    }

                    // A bit joins the open container while that container reports IsEmpty and has
                    // the same direction; otherwise the open container is closed and the bit
                    // starts a new one.
                    if (dataContainer.IsEmpty && isOutput == dataViewModel.IsOutput)
                    {
                        dataContainer.AddData(dataViewModel, true);
                    }
                    else
                    {
                        // The counter cycles 1, 2, 3, 4, 1 and gives the number of the next
                        // container, so a list closes after its fourth container; a switch between
                        // input and output closes it early and restarts at 1.
                        dataContainersCounter = (dataContainersCounter % 4) + 1;

                        // When the counter reaches 4, the container being closed is the third of
                        // its list, and for IsEt200SNamur it goes to status instead.
                        if (IsEt200SNamur && dataContainersCounter > 3)
                        {
                            statusContainers.Add(dataContainer);
                        }
                        else
                        {
                            container.Add(dataContainer);
                        }

                        if (dataContainersCounter % 4 == 1 || isOutput != dataViewModel.IsOutput)
                        {
                            dataContainersCounter = 1;
                            container = new List<DigitalDataContainer>();
                            dataSets.Add(container);
                        }

                        dataContainer = new DigitalDataContainer(dataContainersCounter);

                        dataContainer.AddData(dataViewModel, true);
                    }

                    isOutput = dataViewModel.IsOutput;
                }

                // At the end, the open container goes to status instead when it is the third or
                // fourth of its list and IsEt200SNamur holds.
                if (IsEt200SNamur && dataContainersCounter > 2)
                {
                    statusContainers.Add(dataContainer);
                    return;
                }

                // The open container is never added inside the loop, so this adds the last one.
                if (!container.Contains(dataContainer))
                {
                    container.Add(dataContainer);
                }
            }
        }

        /// <summary>
        /// Only for device ID 788. Rebuilds dataSets by pairing each unpaired bit with the bit
        /// whose AbsoluteDataIndex is one higher, or two higher with more than eight bits. With
        /// two, 0 pairs with 2 and 1 with 3; 2 and 3 are then skipped, and 4 pairs with 6. A bit
        /// without a partner is skipped and does not advance the counter.
        /// </summary>
        private void ChangeOrderEt200Al()
        {
            if (this.Module.Device.DeviceID == 788)
            {
                int dataContainersCounter = 1;
                int multiplyer = this.DataViewModels.Count > 8 ? 2 : 1;
                List<DigitalDataContainer> container = new List<DigitalDataContainer>();
                this.dataSets.Clear();
                var inCount = this.DataViewModels.Where(p => !p.IsOutput).ToList().Count;

                foreach (DigitalDataViewModel current in this.DataViewModels)
                {
                    if (current.IsAssigned)
                    {
                        continue;
                    }

                    // Each fourth pair opens a new list, inserted at the front of dataSets.
                    if (dataContainersCounter % 4 == 1)
                    {
                        container = new List<DigitalDataContainer>();
                        this.dataSets.Insert(0, container);
                    }

                    var currentIndex = current.AbsoluteDataIndex + multiplyer;
                    var leftBit = current;
                    DigitalDataViewModel rightBit = this.DataViewModels.FirstOrDefault(p => p.AbsoluteDataIndex == currentIndex);

                    if (rightBit == null)
                    {
                        // the paired pin does not exist on this module
                        continue;
                    }

                    leftBit.IsAssigned = true;
                    rightBit.IsAssigned = true;

                    // With exactly 16 input bits, a bit in an even byte gets 8 added to DataIndex:
                    // AbsoluteDataIndex 3 gives 3 / 8 % 2 = 0, so +8, while 11 gives 1, so +0.
                    if (inCount == 16)
                    {
                        leftBit.DataIndex += (1 - leftBit.AbsoluteDataIndex / 8 % 2) * 8;
                        rightBit.DataIndex += (1 - rightBit.AbsoluteDataIndex / 8 % 2) * 8;
                    }

                    // Alternates 0, 1, 0, 1 across the pairs of a list.
                    int containerIndex = dataContainersCounter % 2 == 0 ? 1 : 0;

                    var newDataContainer = new DigitalDataContainer(containerIndex, leftBit, rightBit);
                    container.Add(newDataContainer);

                    dataContainersCounter = (dataContainersCounter % 4) + 1;
                }

                // AbsoluteDataIndex is re-derived from the possibly shifted DataIndex for every
                // bit, paired or not, so later lookups such as GetChannelDataRepresentation use
                // the new numbering.
                foreach (var dataViewModel in DataViewModels)
                {
                    dataViewModel.AbsoluteDataIndex = dataViewModel.DataIndex - 1;
                }
            }
        }

        /// <summary>
        /// For device IDs 773 and 774 with at least eight bits, and modules that are not IO-Link
        /// and not in the DIO or 4DIO lists, rebuilds dataSets by pairing bit i with bit i + 4, or
        /// i + 8 when there are exactly 16 bits, four pairs per list. It then returns true so
        /// AddDataSets walks the lists forward; otherwise dataSets is untouched and false is
        /// returned. With 8 bits the pairs are (0,4), (1,5), (2,6), (3,7).
        /// </summary>
        private bool ChangeOrder()
        {
            var dataContainersCounter = 1;
            var container = new List<DigitalDataContainer>();
            int multiplyer = 4;
            var sameMRecord = false;
            var oddMRecord = false;

            if (Module.Device.DeviceID == 774 || Module.Device.DeviceID == 773)
            {
                if (!IsIoLink && !ExtraTreatment.DioModuleIdentNumbers.Contains(Module.ModuleIdentNumber)
                    && !ExtraTreatment.Et200pro4DIOModuleIdentNumbers.Contains(Module.ModuleIdentNumber)
                    && DataViewModels.Count >= 8)
                {
                    sameMRecord = true;
                }
            }

            if (sameMRecord)
            {
                if (DataViewModels.Count == 16)
                {
                    oddMRecord = true;
                    multiplyer = 8;
                }

                dataSets.Clear();
                foreach (DigitalDataViewModel dataViewModel in DataViewModels)
                {
                    // Bits already taken as a partner are skipped.
                    if (dataViewModel.IsAssigned)
                    {
                        continue;
                    }

                    if (dataContainersCounter % 4 == 1)
                    {
                        container = new List<DigitalDataContainer>();
                        dataSets.Add(container);
                    }

                    var index = DataViewModels.IndexOf(dataViewModel);
                    DigitalDataViewModel leftBit;
                    DigitalDataViewModel rightBit;
                    DigitalDataContainer newDataContainer;

                    // In both branches the right bit's DataIndex rises by 8. For ordered ident
                    // numbers the right bit is i + 8 and uses the left bit's ByteIndex 1;
                    // otherwise bit i itself is the right bit and uses its own ByteIndex 1.
                    if (oddMRecord)
                    {
                        if (ExtraTreatment.OrderedModuleIdentNumbers.Contains(Module.ModuleIdentNumber))
                        {
                            leftBit = dataViewModel;
                            rightBit = DataViewModels[index + multiplyer];
                            rightBit.DataIndex += leftBit.ByteIndex * 8;
                        }
                        else
                        {
                            leftBit = DataViewModels[index + multiplyer];
                            rightBit = dataViewModel;
                            rightBit.DataIndex += rightBit.ByteIndex * 8;
                        }
                    }
                    else
                    {
                        leftBit = dataViewModel;
                        var billingIndex = index + multiplyer;

                        // Past the end, for example bit 8 of 12 looking for index 12, the right
                        // side becomes a new placeholder bit of the same direction.
                        if (DataViewModels.Count > billingIndex)
                        {
                            rightBit = DataViewModels[index + multiplyer];
                        }
                        else
                        {
                            rightBit = new DigitalDataViewModel(dataViewModel.IsOutput);
                        }
                    }

                    leftBit.IsAssigned = true;
                    rightBit.IsAssigned = true;
                    newDataContainer = new DigitalDataContainer(leftBit, rightBit);
                    container.Add(newDataContainer);

                    dataContainersCounter = (dataContainersCounter % 4) + 1;
                }
            }
            return sameMRecord;
        }

        /// <summary>
        /// Packs statusContainers into StatusData the same way AddDataSets packs a list, closing a
        /// set once it stops reporting IsEmpty. The final set is added even when empty, so
        /// StatusData holds at least one set after a build.
        /// </summary>
        private void AddStatusSets()
        {
            var digitalDataSetContainer = new DigitalDataSetContainer(1);

            foreach (DigitalDataContainer dataContainer in statusContainers)
            {
                if (!digitalDataSetContainer.IsEmpty)
                {
                    StatusData.Add(digitalDataSetContainer);
                    digitalDataSetContainer = new DigitalDataSetContainer(Data.Count + 1);
                }

                digitalDataSetContainer.AddData(dataContainer);
            }

            if (!StatusData.Contains(digitalDataSetContainer))
            {
                StatusData.Add(digitalDataSetContainer);
            }
        }

        /// <summary>
        /// Lays the bits out by the position pattern in Module.IOTypes. For each position p it
        /// takes the first bit in allData whose (DataIndex - 1) modulo the type count equals p and
        /// whose direction matches the type. With types In, Out, In, Out, position 1 picks the
        /// first output bit with DataIndex 2, 6, 10 and so on. Every bit whose DataIndex matches
        /// none of the picked bits is a leftover.
        /// </summary>
        private void AddIoDataSets()
        {
            var digitalDataSetContainer = new DigitalDataSetContainer(1);
            Data.Add(digitalDataSetContainer);
            var ioTypeIndex = 0;
            var ioTypesCount = Module.IOTypes.Count;

            foreach (var ioType in Module.IOTypes)
            {
                // A non-empty set is closed before the next IO type, and the new one is numbered
                // from Data.Count + 1.
                if (!digitalDataSetContainer.IsEmpty)
                {
                    if (!Data.Contains(digitalDataSetContainer))
                    {
                        Data.Add(digitalDataSetContainer);
                    }
                    digitalDataSetContainer = new DigitalDataSetContainer(Data.Count + 1);
                }

                var dataViewModel = allData.FirstOrDefault(p => ((p.DataIndex - 1) % ioTypesCount) == ioTypeIndex && (ioType == IoTestModuleInOut.Out ? p.IsOutput : !p.IsOutput));
                if (dataViewModel != null)
                {
                    DataViewModels.Add(dataViewModel);

                    digitalDataSetContainer.AddData(dataViewModel);
                }

                ioTypeIndex++;
            }

            var dataViewModelsToConnect = allData.Where(dataViewModel => DataViewModels.All(p => p.DataIndex != dataViewModel.DataIndex)).ToList();
            var dataViewModelsToConnectCounter = 0;

            foreach (var dataViewModel in DataViewModels)
            {
                DigitalDataContainer digitalDataContainer = new DigitalDataContainer();
                DigitalDataViewModel emptyDataViewModel = new DigitalDataViewModel(false);
                // Device ID 773 pairs each picked bit with the next leftover in order, which also
                // goes into the last set. Once the leftovers run out, and for every other device,
                // the right side is a new placeholder bit.
                if (Module.Device.DeviceID == 773)
                {
                    digitalDataContainer.LeftBit = dataViewModel;

                    if (dataViewModelsToConnect.Count > dataViewModelsToConnectCounter)
                    {
                        digitalDataContainer.RightBit = dataViewModelsToConnect[dataViewModelsToConnectCounter];
                        digitalDataSetContainer.AddData(digitalDataContainer.RightBit);
                    }
                    else
                    {
                        digitalDataContainer.RightBit = emptyDataViewModel;
                    }

                    dataViewModelsToConnectCounter++;
                }
                else
                {
                    digitalDataContainer.LeftBit = dataViewModel;
                    digitalDataContainer.RightBit = emptyDataViewModel;
                }

                // These containers feed only DataTwoViewModels; Data holds the sets filled above.
                DataTwoViewModels.Add(digitalDataContainer);

            }

            // The last set is added only when it holds something.
            if (!Data.Contains(digitalDataSetContainer) && digitalDataSetContainer.DataContainers.Any())
            {
                Data.Add(digitalDataSetContainer);
            }

            ChangeIoTypeOrderEt200Al();
        }

        /// <summary>
        /// Only for device ID 788. Renumbers each container's DataIndex to 0, 1, 0, 1 by its
        /// position in its set, and swaps its right bit for the bit whose DataIndex is one higher
        /// than the left bit's, or two higher with more than eight picked bits. With one higher, a
        /// left bit at DataIndex 3 gets the bit at DataIndex 4.
        /// </summary>
        private void ChangeIoTypeOrderEt200Al()
        {
            if (this.Module.Device.DeviceID == 788)
            {
                var multiplyer = this.DataViewModels.Count > 8 ? 2 : 1;
                Dictionary<DigitalDataViewModel, DigitalDataViewModel> dictionary = new Dictionary<DigitalDataViewModel, DigitalDataViewModel>();

                foreach (DigitalDataSetContainer digitalDataSetContainer in Data)
                {
                    foreach (DigitalDataContainer digitalDataContainer in digitalDataSetContainer.DataContainers)
                    {
                        digitalDataContainer.DataIndex = digitalDataSetContainer.DataContainers.IndexOf(digitalDataContainer) % 2;
                        DigitalDataViewModel existingLeftBit;

                        // One Et200 AL pin has been added twice so the second change must switch to the right bit that has been changed already
                        if (dictionary.TryGetValue(digitalDataContainer.LeftBit, out existingLeftBit))
                        {
                            digitalDataContainer.LeftBit = existingLeftBit;
                        }

                        var currentIndex = digitalDataContainer.LeftBit.DataIndex + multiplyer;

                        var switchedDataViewModel = this.DataViewModels.FirstOrDefault(p => p.DataIndex == currentIndex);
                        if (switchedDataViewModel != null)
                        {
                            // Records the right bit being replaced, keyed by the bit swapped in,
                            // for the lookup above.
                            dictionary[switchedDataViewModel] = digitalDataContainer.RightBit;
                            digitalDataContainer.RightBit = switchedDataViewModel;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One view model per existing bit item, each added to allData and the working list.
        /// </summary>
        private void AddBitDataItems(DataItem dataItem, bool isOutput)
        {
            foreach (var bitDataItem in dataItem.BitDataItems)
            {
                DigitalDataViewModel dataViewModel = new DigitalDataViewModel(dataItem, bitDataItem, isOutput, Module);
                allData.Add(dataViewModel);
                DataViewModels.Add(dataViewModel);
            }
        }

        private void AddDataItemAsBits(DataItem dataItem, bool isOutput)
        {
            // The bit count comes from InitConvertor.GetDataTypeLength for the item's data type
            // and length.
            int lengthInBits = InitConvertor.GetDataTypeLength(dataItem.DataType, dataItem.Length, false);

            for (int portIndex = 0; portIndex < lengthInBits; portIndex++)
            {
                // With a limit set for the item's direction, only offsets 0 to 3 get a bit. For a
                // module in the IO-Link master list, an output item of 8 bits yields four bits,
                // while input items keep all 8.
                bool outputIsValid = (limitOutputs && portIndex < 4) || !limitOutputs;
                bool inputIsValid = (limitInputs && portIndex < 4) || !limitInputs;

                if (outputIsValid && isOutput || inputIsValid && !isOutput)
                {
                    var bitDataItem = new BitDataItem()
                    {
                        BitOffset = portIndex,
                    };

                    DigitalDataViewModel dataViewModel = new DigitalDataViewModel(dataItem, bitDataItem, isOutput, Module);
                    allData.Add(dataViewModel);
                    DataViewModels.Add(dataViewModel);
                }
            }
        }
    }
}
