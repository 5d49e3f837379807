/*
 * Builds the digital channel list for a pneumatic output module from its submodules. Input bits
 * come first, taken from GetDigitalInputsWithoutQI, followed by output bits capped by a count read
 * from the module name. Each bit becomes a DigitalDataViewModel with a one-based index and is
 * collected into Data. CreateDataRepresentation builds this and subscribes weakly to the module's
 * PropertyChanged, so a change to IODataInfo rebuilds Data and ChannelData. GetChannelData
 * renumbers the channels from Data on each call.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using ModulesInterop.Extensions;
using ModulesInterop.ModuleTemplates.DigitalModule.ViewModels;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop.ModuleTemplates.PneumaticModule.ViewModels
{
    public class PneumaticPqModuleViewModel : ModuleViewModelBase
    {
        private DigitalDataOctets data;
        private DigitalDataOctets statusData;
        /// <summary>
        /// Cap on output bits; int.MaxValue when the module name matches none of the known sizes.
        /// </summary>
        private int outputCount;
        private IDataOctetFormatter formatter;

        public DigitalDataOctets Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        public DigitalDataOctets StatusData
        {
            get { return statusData; }
            set
            {
                statusData = value;
                OnPropertyChanged("StatusData");
            }
        }

        public override ObservableCollection<IChannelViewModel> GetChannelData()
        {
            UpdateChannelData();
            return ChannelData;
        }

        private void UpdateChannelData()
        {
            
            ChannelData.Clear();
            int absoluteChannelNumber = 0;
            // Absolute numbers run from 0 in Data.AllBits order, so Data must already have been
            // built by CreateDataViewModels.
            foreach (var channelData in Data.AllBits)
            {
                channelData.AbsoluteChannelNumber = absoluteChannelNumber++;
                ChannelData.Add(channelData);
            }

        }

        public override void CreateDataRepresentation()
        {
            IsExpandable = true;
            CreateDataViewModels();
            // Removing before adding keeps repeated calls from registering the handler twice, and
            // the weak manager does not hold this view model alive through the module.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(Module.Module, "PropertyChanged", ModulePropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Module.Module, "PropertyChanged", ModulePropertyChanged);
            
        }

        private void ModulePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IODataInfo")
            {
                CreateDataViewModels();
                UpdateChannelData();
            }
        }

        private void CreateDataViewModels()
        {
            // Each rebuild uses a fresh formatter and Data, discarding earlier bits; inputs are
            // added before outputs, so they come first in Data.
            formatter = new DataOctetFormatter {IsIndexed = false};
            Data = new DigitalDataOctets(formatter);

            outputCount = GetOutputCount();

            CreateInputData();
            CreateOutputData();
        }

        private int GetOutputCount()
        {
            // For example, a name containing "PQ8" gives 8, so only the first eight output bits
            // are added.
            if (Module.Module.ModuleName.Contains("PQ4"))
            {
                return 4;
            }
            if (Module.Module.ModuleName.Contains("PQ8"))
            {
                return 8;
            }
            if (Module.Module.ModuleName.Contains("PQ16"))
            {
                return 16;
            }

            return int.MaxValue;
        }

      
        private void CreateOutputData()
        {
            foreach (Submodule submodule in Module.Module.Submodules)
            {
                foreach (DataItem dataItem in submodule.IoDataInfo.Output)
                {
                    // This check skips whole items once the cap is reached, while the bit loops
                    // below stop partway through an item; for example, with a cap of 4 and an
                    // 8-bit item, four bits are added and then the loop breaks.
                    if (Data.OutputCount < outputCount)
                    {
                        // The offset is the item's position in the output list, so each earlier
                        // item shifts the index by eight bits.
                        int byteOffset = submodule.IoDataInfo.Output.IndexOf(dataItem);
                        AddDataViewModels(dataItem, byteOffset, true);
                    }
                }
            }
        }


        private void CreateInputData()
        {
            foreach (Submodule submodule in Module.Module.Submodules)
            {
                var digitalInputs = submodule.GetDigitalInputsWithoutQI();
                foreach (DataItem dataItem in digitalInputs)
                {
                    int byteOffset = digitalInputs.IndexOf(dataItem);
                    AddDataViewModels(dataItem, byteOffset, false);
                }
            }
        }

        private void AddDataViewModels(DataItem dataItem, int byteOffset, bool isOutput)
        {
            // Items with defined bit entries use those entries; the rest are expanded to one entry
            // per bit of the data type's length.
            if (dataItem.BitDataItems.Count > 0)
            {
                AddBitDataItems(dataItem, byteOffset, isOutput);
            }
            else
            {
                AddDataItemAsBits(dataItem, byteOffset, isOutput);
            }
        }

        private void AddBitDataItems(DataItem dataItem, int byteOffset, bool isOutput)
        {
            foreach (BitDataItem bitDataItem in dataItem.BitDataItems)
            {
                if (isOutput && Data.OutputCount >= outputCount) break;

                var digitalDataViewModel = new DigitalDataViewModel(dataItem, bitDataItem, isOutput, Module);
                // For example, BitOffset 3 at offset 2 gives 3 + 1 + 16 = 20.
                digitalDataViewModel.DataIndex = bitDataItem.BitOffset + 1 + (byteOffset * 8);

                Data.Add(digitalDataViewModel);
            }
        }

        private void AddDataItemAsBits(DataItem dataItem, int byteOffset, bool isOutput)
        {
            // Each loop step makes one bit entry, so the returned length is used as a bit count.
            int length = InitConvertor.GetDataTypeLength(dataItem.DataType, dataItem.Length, false);

            for (int i = 0; i < length; i++)
            {
                if (isOutput && Data.OutputCount >= outputCount) break;
                BitDataItem bitItem = new BitDataItem{BitOffset = i};
                var digitalDataViewModel = new DigitalDataViewModel(dataItem, bitItem, isOutput, Module);
                // Bits past the first byte of the item count on, for example i = 10 at offset 1
                // gives 10 + 1 + 8 = 19.
                digitalDataViewModel.DataIndex = i + 1 + (byteOffset * 8);
                Data.Add(digitalDataViewModel);
            }
        }


    }
}
