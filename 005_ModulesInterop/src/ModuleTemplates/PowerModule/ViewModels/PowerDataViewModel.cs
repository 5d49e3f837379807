/*
 * Reads one bit of a data item's current Value and exposes it as a boolean for binding. The
 * constructor subscribes weakly to the item's PropertyChanged event and reads once. Each later
 * "Value" change reads again. The bit is picked by splitting BitOffset into a byte index and a bit
 * index within the bytes of the value's numeric type. String and float types are skipped.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop.ModuleTemplates.PowerModule.ViewModels
{
    public class PowerDataViewModel : ViewModelBase
    {
        private DataItem dataItem;
        private int bitOffset;
        private bool dataValue;
        private IoCheckerModule module;

        public PowerDataViewModel(DataItem dataItem, int bitOffset, IoCheckerModule module)
        {
            Module = module;
            DataItem = dataItem;
            BitOffset = bitOffset;
            // The weak subscription means the data item's event does not keep this view model
            // alive.
            WeakEventManager<DataItem, PropertyChangedEventArgs>.AddHandler(DataItem, "PropertyChanged", ValuePropertyChanged);
            UpdateValue();
        }

        public IoCheckerModule Module
        {
            get { return module; }
            set
            {
                module = value;
                OnPropertyChanged("Module");
            }
        }

        public DataItem DataItem
        {
            get { return dataItem; }
            set
            {
                dataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        public int BitOffset
        {
            get { return bitOffset; }
            set
            {
                bitOffset = value;
                OnPropertyChanged("BitOffset");
            }
        }

        public bool DataValue
        {
            get { return dataValue; }
            set
            {
                dataValue = value;
                OnPropertyChanged("DataValue");
            }
        }

        public void ValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
                UpdateValue();
        }

        public void UpdateValue()
        {
            // A BitOffset of 10 gives byte 1, bit 2.
            var byteIndex = BitOffset/8;
            var bitIndex = BitOffset%8;

            switch (DataItem.DataType)
            {
                case ModuleParameterDataType.Unsigned8:
                case ModuleParameterDataType.BitArray:
                    // With a single byte, byteIndex is not used, so an offset of 10 would read bit
                    // 2 of that byte.
                    var byteData = Convert.ToByte(DataItem.Value);
                    DataValue = GetBitData(byteData, bitIndex);
                    break;

                case ModuleParameterDataType.Unsigned16:
                    // BitConverter returns the bytes in machine byte order. On little-endian
                    // hardware, byte 0 is the least significant byte, so 0x0400 at offset 10 reads
                    // true. An offset past the type's width, such as 16 for a 16-bit value,
                    // indexes outside the array and throws.
                    var bytes16 = BitConverter.GetBytes(Convert.ToUInt16(DataItem.Value));
                    DataValue = GetBitData(bytes16[byteIndex], bitIndex);
                    break;

                case ModuleParameterDataType.Integer16:
                    var bytes16Signed = BitConverter.GetBytes(Convert.ToInt16(DataItem.Value));
                    DataValue = GetBitData(bytes16Signed[byteIndex], bitIndex);
                    break;

                case ModuleParameterDataType.Unsigned32:
                    var bytes32 = BitConverter.GetBytes(Convert.ToUInt32(DataItem.Value));
                    DataValue = GetBitData(bytes32[byteIndex], bitIndex);
                    break;

                case ModuleParameterDataType.Integer32:
                    var bytes32Signed = BitConverter.GetBytes(Convert.ToInt32(DataItem.Value));
                    DataValue = GetBitData(bytes32Signed[byteIndex], bitIndex);
                    break;

                case ModuleParameterDataType.Unsigned64:
                    var bytes64 = BitConverter.GetBytes(Convert.ToUInt64(DataItem.Value));
                    DataValue = GetBitData(bytes64[byteIndex], bitIndex);
                    break;

                case ModuleParameterDataType.Integer64:
                    var bytes64Signed = BitConverter.GetBytes(Convert.ToInt64(DataItem.Value));
                    DataValue = GetBitData(bytes64Signed[byteIndex], bitIndex);
                    break;

                // No bit is read for these types, so DataValue keeps its previous value.
                case ModuleParameterDataType.OctetString:
                case ModuleParameterDataType.VisibleString:
                case ModuleParameterDataType.Float32:
                    break;

                default:
                    throw new ArgumentException("Unknown data type (" + DataItem.DataType + ")");
            }
        }

        private bool GetBitData(byte byteData, int bitOffset)
        {
            // Masks the bit and shifts it down to 0 or 1. For byte 0x06 and offset 2, 0x06 & 0x04
            // = 4, and 4 >> 2 = 1, so the result is true. Offsets of 8 or more always give false.
            return (((byteData & (1 << bitOffset)) >> bitOffset) == 1);
        }
    }
}
