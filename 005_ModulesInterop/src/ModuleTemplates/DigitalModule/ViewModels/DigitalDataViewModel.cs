using System;
using System.ComponentModel;
using System.Windows;
using Dorroro.Domain;
using Dorroro.EventLogging.Events;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop.ModuleTemplates.DigitalModule.ViewModels
{
    /// <summary>
    /// One digital bit of a module: reads its value from the data item and writes operator
    /// changes of outputs back into it.
    /// </summary>
    public class DigitalDataViewModel : ChannelViewModelBase, IDigitalChannel
    {
        private bool isOutput;
        private bool dataValue;
        private int bitOffset;
        private int absoluteDataIndex;
        private int byteIndex;
        private bool isAssigned;
        private bool lockSettings;
        private bool lockUpdate;

        /// <summary>
        /// A blank bit that fills a pair; it has no data item and no module.
        /// </summary>
        public DigitalDataViewModel(bool isOutput)
        {
            IsOutput = isOutput;
            BitDataItem = new BitDataItem();
        }

        /// <summary>
        /// A status bit without a data item; its value is set by the records that report it.
        /// </summary>
        public DigitalDataViewModel(IoCheckerModule module, BitDataItem bitDataItem, bool isOutput)
        {
            Module = module;
            BitDataItem = bitDataItem;
            BitOffset = bitDataItem.BitOffset;
            IsOutput = isOutput;
        }

        public DigitalDataViewModel(DataItem dataItem, BitDataItem bitDataItem, bool isOutput, IoCheckerModule module)
        {
            Module = module;
            DataItem = dataItem;
            BitDataItem = bitDataItem;
            BitOffset = bitDataItem.BitOffset;
            IsOutput = isOutput;
            ChannelSymbol = bitDataItem.Description ?? string.Empty;
            ShortDescription = bitDataItem.ShortDescription ?? string.Empty;
            UpdateValue(false);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(DataItem, "PropertyChanged", ValuePropertyChanged);
        }

        public DataItem DataItem { get; private set; }

        public BitDataItem BitDataItem { get; private set; }

        public override bool IsOutput
        {
            get { return isOutput; }
            set
            {
                isOutput = value;
                OnPropertyChanged("IsOutput");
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

        public int AbsoluteDataIndex
        {
            get { return absoluteDataIndex; }
            set
            {
                absoluteDataIndex = value;
                OnPropertyChanged("AbsoluteDataIndex");
            }
        }

        public int ByteIndex
        {
            get { return byteIndex; }
            set
            {
                byteIndex = value;
                OnPropertyChanged("ByteIndex");
            }
        }

        /// <summary>
        /// Set once the bit has been paired, so reordering does not pair it twice.
        /// </summary>
        public bool IsAssigned
        {
            get { return isAssigned; }
            set
            {
                isAssigned = value;
                OnPropertyChanged("IsAssigned");
            }
        }

        /// <summary>
        /// Setting the value of an output from outside writes the bit into the data item and logs
        /// the change; values read from the data item are not written back.
        /// </summary>
        public bool DataValue
        {
            get { return dataValue; }
            set
            {
                if (!lockSettings && IsOutput && DataItem != null && dataValue != value)
                {
                    LogValueChangedEvent();
                    dataValue = value;
                    WriteBit();
                }
                else
                {
                    dataValue = value;
                }

                OnPropertyChanged("DataValue");
            }
        }

        /// <summary>
        /// Logs the toggle before DataValue changes: the current value is the old one.
        /// </summary>
        public virtual void LogValueChangedEvent()
        {
            if (Module?.EventLogger == null)
            {
                return;
            }

            var oldValue = DataValue ? "1" : "0";
            var newValue = DataValue ? "0" : "1";
            var ev = new DataItemBitChangedEvent(Module.Device, Module.Module, ChannelSymbol, BitDataItem.Description, IsOutput, oldValue, newValue);
            Module.EventLogger.LogEvent(ev);
        }

        private void ValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value" && !lockUpdate)
            {
                UpdateValue(true);
            }
        }

        /// <summary>
        /// Reads the bit from the data item: byte arrays hold the bit at BitOffset counted from
        /// the first byte, numbers hold it at BitOffset of their value.
        /// </summary>
        public void UpdateValue(bool logEvent)
        {
            if (DataItem?.Value == null)
            {
                return;
            }

            lockSettings = true;
            var bytes = DataItem.Value as byte[];
            bool newValue;
            if (bytes != null)
            {
                newValue = bytes.Length > BitOffset / 8 && (bytes[BitOffset / 8] & (1 << (BitOffset % 8))) != 0;
            }
            else
            {
                newValue = (Convert.ToUInt64(DataItem.Value) >> BitOffset & 1UL) == 1UL;
            }

            if (logEvent && newValue != DataValue && Module?.EventLogger != null)
            {
                var ev = new DataItemBitChangedEvent(Module.Device, Module.Module, ChannelSymbol, BitDataItem.Description, IsOutput, DataValue ? "1" : "0", newValue ? "1" : "0");
                Module.EventLogger.LogEvent(ev);
            }

            DataValue = newValue;
            lockSettings = false;
        }

        /// <summary>
        /// Writes the bit into the data item, keeping the value's type, so the item raises its
        /// change for the process data.
        /// </summary>
        private void WriteBit()
        {
            lockUpdate = true;
            var bytes = DataItem.Value as byte[];
            if (bytes != null || DataItem.Value == null)
            {
                bytes = bytes ?? new byte[Math.Max(DataItem.Length, BitOffset / 8 + 1)];
                if (bytes.Length > BitOffset / 8)
                {
                    var mask = (byte)(1 << (BitOffset % 8));
                    bytes[BitOffset / 8] = dataValue ? (byte)(bytes[BitOffset / 8] | mask) : (byte)(bytes[BitOffset / 8] & ~mask);
                }

                DataItem.Value = bytes;
            }
            else
            {
                var number = Convert.ToUInt64(DataItem.Value);
                number = dataValue ? number | (1UL << BitOffset) : number & ~(1UL << BitOffset);
                DataItem.Value = Convert.ChangeType(number, DataItem.Value.GetType());
            }

            lockUpdate = false;
        }
    }
}
