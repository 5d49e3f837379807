using System.Collections.ObjectModel;
using ModulesInterop.ModuleTemplates.DigitalModule.ViewModels;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop.ModuleTemplates.HeatingModule.ViewModels
{
    /// <summary>
    /// View model for a heating interface module: its digital bits, inputs first, each logged as
    /// on/off when it changes.
    /// </summary>
    public class InterfaceHeatingModuleViewModel : ModuleViewModelBase
    {
        private DigitalDataOctets data;

        public InterfaceHeatingModuleViewModel()
        {
        }

        public InterfaceHeatingModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
            : base(module, category)
        {
            CreateDataRepresentation();
        }

        public DigitalDataOctets Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// Channel numbers run from 0 in the order of Data.
        /// </summary>
        public override ObservableCollection<IChannelViewModel> GetChannelData()
        {
            ChannelData.Clear();
            var number = 0;
            foreach (var bit in Data.AllBits)
            {
                bit.AbsoluteChannelNumber = number++;
                ChannelData.Add(bit);
            }

            return ChannelData;
        }

        public override IChannelViewModel GetChannelDataRepresentation(int index)
        {
            foreach (var bit in Data.AllBits)
            {
                if (bit.AbsoluteChannelNumber == index)
                {
                    return bit;
                }
            }

            return null;
        }

        public override void CreateDataRepresentation()
        {
            IsExpandable = true;
            Data = new DigitalDataOctets(new DataOctetFormatter());
            foreach (Submodule submodule in Module.Module.Submodules)
            {
                AddItems(submodule.IoDataInfo.Input, false);
                AddItems(submodule.IoDataInfo.Output, true);
            }

            GetChannelData();
        }

        /// <summary>
        /// DataIndex is 1-based within the direction of one submodule: bit 3 of the item at offset 2
        /// gives 20.
        /// </summary>
        private void AddItems(System.Collections.Generic.IList<DataItem> items, bool isOutput)
        {
            for (var byteOffset = 0; byteOffset < items.Count; byteOffset++)
            {
                var item = items[byteOffset];
                var bits = item.BitDataItems;
                if (bits.Count == 0)
                {
                    bits = new System.Collections.Generic.List<BitDataItem>();
                    for (var i = 0; i < InitConvertor.GetDataTypeLength(item.DataType, item.Length, false); i++)
                    {
                        bits.Add(new BitDataItem { BitOffset = i });
                    }
                }

                foreach (var bit in bits)
                {
                    var bitViewModel = new InterfaceHeatingDigitalDataViewModel(item, bit, isOutput, Module);
                    bitViewModel.DataIndex = bit.BitOffset + 1 + byteOffset * 8;
                    Data.Add(bitViewModel);
                }

                if (isOutput || ModuleInOut != IoTestModuleInOut.Out)
                    ModuleInOut = isOutput ? IoTestModuleInOut.Out : IoTestModuleInOut.In;
            }
        }
    }
}
