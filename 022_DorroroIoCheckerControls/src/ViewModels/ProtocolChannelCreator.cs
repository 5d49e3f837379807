/*
 * Builds the list of protocol channel rows for one module: a module row first, followed by one row
 * per analog value or per digital bit. CreateChannels resets the per-module counters and limit
 * flags, then chooses analog or digital creation from the module category. The Create and Add
 * helpers share instance state rather than passing it. channelNumber groups bits into byte-sized
 * channels, absoluteChannelNumber numbers every row the module produces, and the limit flags drop
 * inputs or outputs for specific ident numbers. Because that state lives on the instance, calls
 * must not overlap, and each CreateChannels call replaces the previous result in Channels.
 */
using ModulesInterop;
using ModulesInterop.Extensions;
using Velteza.Common.ViewModels;
using Velteza.Scanner.Domain.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Domain = Dorroro.Domain;

namespace Dorroro.IoCheckerControls.ViewModels
{
    //
    // Summary:
    //     Infrastructure.
    //     Creator which creates the channel of the IoCheck views.
    public class ProtocolChannelCreator : ViewModelBase
    {
        /// <summary>
        /// Channel index shown for a row. For digital data it advances once for every eight bits.
        /// </summary>
        private int channelNumber;

        /// <summary>
        /// Together with limitInputs, keeps only bits (or input data items) below index 4.
        /// limitAllOutputs drops every output bit.
        /// </summary>
        private bool limitOutputs;

        private bool limitInputs;

        private bool limitAllOutputs;

        /// <summary>
        /// Counts every channel row the module produces. The module row from AddDataViewModel does
        /// not advance it.
        /// </summary>
        private int absoluteChannelNumber;

        /// <summary>
        /// Keeps AddBitDataItems from advancing channelNumber for the very first bit item, so
        /// digital numbering starts at channel 0.
        /// </summary>
        private bool isFirst;

        private ObservableCollection<ProtocolChannelViewModel> channels;

        //
        // Summary:
        //     Initializes a new instance of the Dorroro.IoCheckerControls.ViewModels.ProtocolChannelCreator
        //     class.
        public ProtocolChannelCreator()
        {
            Channels = new ObservableCollection<ProtocolChannelViewModel>();
        }

        //
        // Summary:
        //     Gets or sets the channels.
        public ObservableCollection<ProtocolChannelViewModel> Channels
        {
            get => channels;
            set
            {
                channels = value;
                OnPropertyChanged(nameof(Channels));
            }
        }

        //
        // Summary:
        //     Creates all channel for a module.
        //
        // Parameters:
        //   module:
        //     The modules which contains the channel data.
        //
        // Returns:
        //     All channels of the module in a observable collection.
        public ObservableCollection<IChannelViewModel> CreateChannels(IoCheckerModule module)
        {
            // Per-module state is reset here.
            Channels.Clear();
            channelNumber = 0;
            limitOutputs = false;
            limitInputs = false;
            limitAllOutputs = false;
            // The ident-list checks run in order, so later matches override earlier flags. For
            // example, an ident in HalfDioModuleIdentNumbers always ends with inputs unlimited and
            // all outputs suppressed, whatever was set before.
            if (ExtraTreatment.DioModuleIdentNumbers.Contains(module.ModuleIdentNumber))
            {
                limitAllOutputs = true;
            }
            if (ExtraTreatment.IoLinkMasterModuleIdentNumbers.Contains(module.ModuleIdentNumber))
            {
                limitOutputs = true;
            }
            if (ExtraTreatment.Et200pro4DIOModuleIdentNumbers.Contains(module.ModuleIdentNumber))
            {
                limitInputs = true;
                limitOutputs = true;
            }
            if (ExtraTreatment.Et200pro4DIO4DOModuleIdentNumbers.Contains(module.ModuleIdentNumber))
            {
                limitInputs = true;
                limitOutputs = false;
            }
            if (ExtraTreatment.HalfDioModuleIdentNumbers.Contains(module.ModuleIdentNumber))
            {
                limitInputs = false;
                limitOutputs = true;
                limitAllOutputs = true;
            }
            absoluteChannelNumber = 0;
            // Runs before the disabled check, so a disabled module still gets its module row but
            // no channel rows.
            AddDataViewModel(module);
            if (!module.IsDisabled)
            {
                if (module.Category == IoCheckerModuleCategory.Analog || module.Category == IoCheckerModuleCategory.HcsHeatingModule)
                {
                    isFirst = true;
                    // Analog inputs and outputs each restart channel numbering at 0. Digital
                    // outputs instead continue from the last input channel.
                    channelNumber = 0;
                    CreateAnalogInputs(module);
                    channelNumber = 0;
                    CreateAnalogOutputs(module);
                }
                if (module.Category == IoCheckerModuleCategory.Digital)
                {
                    isFirst = true;
                    CreateDigitalInputs(module);
                    CreateDigitalOutputs(module);
                }
            }
            // Returns a new collection holding the current rows. Channels is cleared on the next
            // call, so callers must not keep a reference to Channels itself.
            return new ObservableCollection<IChannelViewModel>(Channels.Cast<IChannelViewModel>());
        }

        /// <summary>
        /// Numbers each given channel consecutively from the current absoluteChannelNumber and
        /// wraps it in a protocol row.
        /// </summary>
        private void AddDataViewModelFromChannel(IoCheckerModule module, List<IChannelViewModel> allChannels)
        {
            foreach (IChannelViewModel channel in allChannels)
            {
                ProtocolChannelViewModel item = new ProtocolChannelViewModel(module, channel, true, absoluteChannelNumber);
                Channels.Add(item);
                absoluteChannelNumber++;
            }
        }

        /// <summary>
        /// Returns true for exactly two ident numbers.
        /// </summary>
        public bool IsNamur(IoCheckerModule module)
        {
            if (7156u != module.ModuleIdentNumber)
            {
                return 19779u == module.ModuleIdentNumber;
            }
            return true;
        }

        private void CreateAnalogInputs(IoCheckerModule module)
        {
            // Modules in HcsHeatingModules get no analog input rows, only outputs.
            if (ExtraTreatment.HcsHeatingModules.Contains(module.ModuleIdentNumber))
            {
                return;
            }
            foreach (Domain.Submodule submodule in module.Module.Submodules)
            {
                foreach (Domain.Gsdml.DataItem item in submodule.GetAnalogInputsWithoutQI())
                {
                    AddAnalogDataViewModels(module, item);
                }
            }
        }

        private void CreateAnalogOutputs(IoCheckerModule module)
        {
            foreach (Domain.Submodule submodule in module.Module.Submodules)
            {
                // Only the first OutputDataSize entries of Output are used, one analog channel for
                // each.
                for (int i = 0; i < submodule.IoDataInfo.OutputDataSize; i++)
                {
                    AddAnalogDataViewModels(module, submodule.IoDataInfo.Output[i]);
                }
            }
        }

        private void CreateDigitalInputs(IoCheckerModule module)
        {
            // For device ID 788, data items are visited from last to first, so row order is
            // reversed inside each submodule.
            bool reverseOrder = module.Device.DeviceID == 788;
            foreach (Domain.Submodule submodule in module.Module.Submodules)
            {
                IList<Domain.Gsdml.DataItem> digitalInputsWithoutQI = submodule.GetDigitalInputsWithoutQI();
                for (int i = 0; i < digitalInputsWithoutQI.Count; i++)
                {
                    Domain.Gsdml.DataItem dataItem = digitalInputsWithoutQI[i];
                    if (reverseOrder)
                    {
                        dataItem = digitalInputsWithoutQI[digitalInputsWithoutQI.Count - i - 1];
                    }
                    // Namur modules keep only the first half of the loop positions: i < Count/2
                    // with integer division. For Count 5 that is positions 0 and 1. With
                    // reverseOrder, those positions hold the last two items.
                    if (IsNamur(module))
                    {
                        if (digitalInputsWithoutQI.Count / 2 - i > 0)
                        {
                            AddDigitalDataViewModels(module, dataItem, isOutput: false);
                        }
                    }
                    else if (!limitInputs || i < 4)
                    {
                        AddDigitalDataViewModels(module, dataItem, isOutput: false);
                    }
                }
            }
        }

        private void CreateDigitalOutputs(IoCheckerModule module)
        {
            bool reverseOrder = module.Device.DeviceID == 788;
            foreach (Domain.Submodule submodule in module.Module.Submodules)
            {
                for (int i = 0; i < submodule.IoDataInfo.OutputDataSize; i++)
                {
                    // Output items are not filtered here. The output limits are applied per bit by
                    // the helpers.
                    Domain.Gsdml.DataItem dataItem = submodule.IoDataInfo.Output[i];
                    if (reverseOrder)
                    {
                        dataItem = submodule.IoDataInfo.Output[submodule.IoDataInfo.OutputDataSize - i - 1];
                    }
                    AddDigitalDataViewModels(module, dataItem, isOutput: true);
                }
            }
        }

        public void AddDataViewModel(IoCheckerModule module)
        {
            // Modules whose ident is in Et200ALRemovedPowerModules get no module row.
            if (!ExtraTreatment.Et200ALRemovedPowerModules.Contains(module.ModuleIdentNumber))
            {
                ProtocolChannelViewModel item = new ProtocolChannelViewModel(module, true);
                // The module row is inserted at position 0, so it stays ahead of every channel row
                // added afterward.
                Channels.Insert(0, item);
            }
        }

        private void AddAnalogDataViewModels(IoCheckerModule module, Domain.Gsdml.DataItem dataItem)
        {
            ProtocolChannelViewModel item = new ProtocolChannelViewModel(module, channelNumber, absoluteChannelNumber);
            Channels.Add(item);
            channelNumber++;
            absoluteChannelNumber++;
        }

        private void AddDigitalDataViewModels(IoCheckerModule module, Domain.Gsdml.DataItem dataItem, bool isOutput)
        {
            // Items that declare bit items use their own bit offsets. Otherwise the item's
            // data-type length decides how many bit rows are made.
            if (dataItem.BitDataItems.Count > 0)
            {
                AddBitDataItems(module, dataItem, isOutput);
            }
            else
            {
                AddDataItemAsBits(module, dataItem, isOutput);
            }
        }

        private void AddBitDataItems(IoCheckerModule module, Domain.Gsdml.DataItem dataItem, bool isOutput)
        {
            // When limitAllOutputs is set, output items produce no rows. Input items are never
            // filtered in this path.
            if (!limitAllOutputs || !isOutput)
            {
                foreach (Domain.Gsdml.BitDataItem bitDataItem in dataItem.BitDataItems)
                {
                    // Only the bit position inside a byte is kept. Offsets 0–15 give channel 0
                    // bits 0–7, then channel 1 bits 0–7.
                    int bitOffset = bitDataItem.BitOffset % 8;
                    if (!isFirst && bitOffset == 0)
                    {
                        channelNumber++;
                    }
                    ProtocolChannelViewModel item = new ProtocolChannelViewModel(module, channelNumber, bitOffset, absoluteChannelNumber);
                    Channels.Add(item);
                    isFirst = false;
                    absoluteChannelNumber++;
                }
            }
        }

        private void AddDataItemAsBits(IoCheckerModule module, Domain.Gsdml.DataItem dataItem, bool isOutput)
        {
            // Numbering starts from i = 0 for each item. The i != 0 check means a new item does
            // not advance channelNumber at its first bit.
            int dataTypeLength = InitConvertor.GetDataTypeLength(dataItem.DataType, dataItem.Length, false);
            for (int i = 0; i < dataTypeLength; i++)
            {
                int bitOffset = i % 8;
                if (i != 0 && bitOffset == 0)
                {
                    channelNumber++;
                }
                // An output bit is kept unless all outputs are suppressed, or limitOutputs is set
                // and i ≥ 4. With an 8-bit item and limitOutputs, bits 0–3 become rows and bits
                // 4–7 are skipped.
                bool keepOutputBit = (!limitOutputs || i < 4) & isOutput && !limitAllOutputs;
                bool keepInputBit = (!limitInputs || i < 4) && !isOutput;
                if (keepOutputBit || keepInputBit)
                {
                    ProtocolChannelViewModel item = new ProtocolChannelViewModel(module, channelNumber, bitOffset, absoluteChannelNumber);
                    Channels.Add(item);
                    // Skipped bits do not advance absoluteChannelNumber, so kept rows stay
                    // consecutively numbered.
                    absoluteChannelNumber++;
                }
            }
        }
    }
}
