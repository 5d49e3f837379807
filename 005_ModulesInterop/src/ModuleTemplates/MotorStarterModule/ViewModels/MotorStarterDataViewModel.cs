/*
 * Presents one bit of a data item as a boolean channel that can both show the item's raw data and
 * write a new bit value back into it. UpdateValue reads the bit from OriginalData into DataValue
 * while lockSettings is set, so the DataValue setter does not write it back. An outside change to
 * DataValue goes through SetDataValue, which writes the bit into DataItem.Value while lockUpdate
 * is set, then logs a BitChangedEvent. The constructor reads and then writes back once with
 * isLogged cleared, so setting up the channel logs nothing. The parameterless constructor builds
 * an IsEmpty placeholder with no data item and no subscriptions.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Dorroro.Domain;
using Dorroro.Domain.Utils;
using Dorroro.EventLogging.Events;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common.ViewModels;
namespace ModulesInterop.ModuleTemplates.MotorStarterModule.ViewModels
{
    public class MotorStarterDataViewModel : ChannelViewModelBase, IDigitalChannel
    {
        private bool isOutput;
        private DataItem dataItem;
        private int bitOffset;
        private bool dataValue;
        private int absoluteDataIndex;
        /// <summary>
        /// True while UpdateValue is copying data into DataValue, so the setter does not write back
        /// into DataItem.Value.
        /// </summary>
        private bool lockSettings;
        /// <summary>
        /// True while SetDataItem writes DataItem.Value, so the resulting "Value" notification is
        /// not read back.
        /// </summary>
        private bool lockUpdate;
        private int byteIndex;
        private bool isAssigned;
        private bool isEmpty;
        private bool isVisible;
        private BitDataItem bitDataItem;
        /// <summary>
        /// Gates the log entry in SetDataValue. It stays false until the constructor's first read
        /// and write are done.
        /// </summary>
        private bool isLogged;

        /// <summary>
        /// Leaves DataItem, Module and BitOffset unset and subscribes to nothing.
        /// </summary>
        public MotorStarterDataViewModel(bool isOutput)
        {
            IsOutput = isOutput;
            IsEmpty = true;
        }

        public MotorStarterDataViewModel(DataItem dataItem, BitDataItem bitDataItem, bool isOutput, IoCheckerModule module)
        {
            Module = module;
            // BitOffset is copied from the bit item here and is what every later read and write
            // uses.
            BitOffset = bitDataItem.BitOffset;
            BitDataItem = bitDataItem;
            DataItem = dataItem;
            IsOutput = isOutput;
            IsVisible = true;
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(DataItem, "PropertyChanged", Value_PropertyChanged);
            isLogged = false;
            // UpdateValue(false) reads the current bit without logging. The direct SetDataValue
            // call that follows then writes that bit into DataItem.Value, because the setter
            // skipped that step while lockSettings was set.
            UpdateValue(false);
            SetDataValue();
            isLogged = true;
            WeakEventManager<IoCheckerModule, EventArgs>.AddHandler(Module, "RemoveHandlers", Module_RemoveHandlers);
        }

        /// <summary>
        /// After this runs, neither data item nor module changes reach this channel any more.
        /// </summary>
        private void Module_RemoveHandlers(object sender, EventArgs e)
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(DataItem, "PropertyChanged", Value_PropertyChanged);
            WeakEventManager<IoCheckerModule, EventArgs>.RemoveHandler(Module, "RemoveHandlers", Module_RemoveHandlers);
        }

        /// <summary>
        /// Whether the datachannel is empty
        /// </summary>
        public bool IsEmpty
        {
            get { return isEmpty; }
            set
            {
                isEmpty = value;
                OnPropertyChanged("IsEmpty");
            }
        }

        /// <summary>
        /// Whether the datachannel is visible in the view
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Whether the dataitem is one of the assigned ones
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
        /// Whether the dataitem is outputs or inputs
        /// </summary>
        public override bool IsOutput
        {
            get { return isOutput; }
            set
            {
                isOutput = value;
                OnPropertyChanged("IsOutput");
            }
        }

        /// <summary>
        /// A reference to the dataitem this datachannel represents
        /// </summary>
        public DataItem DataItem
        {
            get { return dataItem; }
            set
            {
                dataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        /// <summary>
        /// A reference to the bitdataitem this datachannel represents
        /// </summary>
        public BitDataItem BitDataItem
        {
            get { return bitDataItem; }
            set
            {
                bitDataItem = value;
                OnPropertyChanged("BitDataItem");
            }
        }

        /// <summary>
        /// The bit offset of the dataitem this datachannel represents
        /// </summary>
        public int BitOffset
        {
            get { return bitOffset; }
            set
            {
                bitOffset = value;
                OnPropertyChanged("BitOffset");
            }
        }

        /// <summary>
        /// The boolean value of the dataitem this datachannel represents
        /// </summary>
        public bool DataValue
        {
            get { return dataValue; }
            set
            {
                dataValue = value;
                // Only changes that come from outside UpdateValue are written back into the data
                // item.
                if (!lockSettings)
                    SetDataValue();

                OnPropertyChanged("DataValue");
            }
        }

        /// <summary>
        /// The index of the bit in the bitArray in the data it represents
        /// </summary>
        public int AbsoluteDataIndex
        {
            get { return absoluteDataIndex; }
            set
            {
                absoluteDataIndex = value;
                OnPropertyChanged("AbsoluteDataIndex");
            }
        }

        /// <summary>
        /// The index of the byte in the data it represents
        /// </summary>
        public int ByteIndex
        {
            get { return byteIndex; }
            set
            {
                byteIndex = value;
                OnPropertyChanged("ByteIndex");
            }
        }

        public void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both locks are checked, so changes caused by this channel's own read or write are
            // ignored.
            if (e.PropertyName == "Value" && !lockUpdate && !lockSettings)
                UpdateValue(true);
        }

        public void UpdateValue(bool logEvent)
        {
            lockSettings = true;
            // These locals shadow the ByteIndex field and leave the ByteIndex property unchanged.
            var byteIndex = BitOffset/8;
            var bitIndex = BitOffset%8;
            var data = DataItem.OriginalData;
            // The previous value is kept so the log step can tell whether the bit really changed.
            var oldDataValue = DataValue;

            // If OriginalData is too short for this offset, DataValue keeps its old value and
            // nothing is logged.
            if (data.Length > byteIndex)
            {
                DataValue = data.GetBitData(byteIndex, bitIndex);
                // An entry is logged only for a digital module's input channel, only when the bit
                // changed and only when logEvent is true.
                LogOutputValueChangedEvent(logEvent, oldDataValue);
            }

            lockSettings = false;
        }

        private void SetDataValue()
        {
            // lockUpdate brackets only the write to DataItem.Value. Logging happens after the lock
            // is released.
            lockUpdate = true;
            SetDataItem();
            lockUpdate = false;

            if (isLogged)
                LogValueChangedEvent();
        }

        private void SetDataItem()
        {
            var byteIndex = BitOffset/8;
            var bitIndex = BitOffset%8;

            // For the multi-byte types, the bytes from BitConverter pass through GetReversed
            // before SetBitData and again before the conversion back. The same reordering is
            // applied both ways, so only the addressed bit changes.
            switch (DataItem.DataType)
            {
                case ModuleParameterDataType.Unsigned8:
                case ModuleParameterDataType.BitArray:
                    // The value is wrapped in a one-byte array, so only a BitOffset from 0 to 7
                    // falls inside it.
                    var byteData = new[] {Convert.ToByte(DataItem.Value)};
                    byteData.SetBitData(byteIndex, bitIndex, DataValue);
                    DataItem.Value = byteData[0];

                    break;

                case ModuleParameterDataType.Unsigned16:
                    var bytes16 = BitConverter.GetBytes(Convert.ToUInt16(DataItem.Value)).GetReversed();
                    bytes16.SetBitData(byteIndex, bitIndex, DataValue);
                    var value16 = BitConverter.ToUInt16(bytes16.GetReversed(), 0);
                    DataItem.Value = value16;
                    break;

                case ModuleParameterDataType.Integer16:
                    var bytes16Signed = BitConverter.GetBytes(Convert.ToInt16(DataItem.Value)).GetReversed();
                    bytes16Signed.SetBitData(byteIndex, bitIndex, DataValue);
                    var value16Signed = BitConverter.ToInt16(bytes16Signed.GetReversed(), 0);
                    DataItem.Value = value16Signed;
                    break;

                case ModuleParameterDataType.Unsigned32:
                    var bytes32 = BitConverter.GetBytes(Convert.ToUInt32(DataItem.Value)).GetReversed();
                    bytes32.SetBitData(byteIndex, bitIndex, DataValue);
                    var value32 = BitConverter.ToUInt32(bytes32.GetReversed(), 0);
                    DataItem.Value = value32;
                    break;

                case ModuleParameterDataType.Integer32:
                    var bytes32Signed = BitConverter.GetBytes(Convert.ToInt32(DataItem.Value)).GetReversed();
                    bytes32Signed.SetBitData(byteIndex, bitIndex, DataValue);
                    var value32Signed = BitConverter.ToInt32(bytes32Signed.GetReversed(), 0);
                    DataItem.Value = value32Signed;
                    break;

                case ModuleParameterDataType.Unsigned64:
                    var bytes64 = BitConverter.GetBytes(Convert.ToUInt64(DataItem.Value)).GetReversed();
                    bytes64.SetBitData(byteIndex, bitIndex, DataValue);
                    var value64 = BitConverter.ToUInt64(bytes64.GetReversed(), 0);
                    DataItem.Value = value64;
                    break;

                case ModuleParameterDataType.Integer64:
                    var bytes64Signed = BitConverter.GetBytes(Convert.ToInt64(DataItem.Value)).GetReversed();
                    bytes64Signed.SetBitData(byteIndex, bitIndex, DataValue);
                    var value64Signed = BitConverter.ToInt64(bytes64Signed.GetReversed(), 0);
                    DataItem.Value = value64Signed;
                    break;

                // String-typed items are left unchanged, but SetDataValue still goes on to its
                // logging step.
                case ModuleParameterDataType.OctetString:
                case ModuleParameterDataType.VisibleString:
                    break;

                // Any other data type, Float32 among them, throws here, and so does SetDataValue,
                // which calls this.
                default:
                    throw new ArgumentException("Unknown data type (" + DataItem.DataType + ")");
            }
        }

        /// <summary>
        /// Logs an input value changed event, if that is allowed and a value change has occurred. This function is not valid for output channels.
        /// </summary>
        /// <param name="logEvent">Whether it is allowed to log events</param>
        /// <param name="oldDataValue">The datavalue before the event happened</param>
        private void LogOutputValueChangedEvent(bool logEvent, bool oldDataValue)
        {
            // All four conditions must hold. Output channels and non-digital modules never log
            // from here.
            if (Module.Category == IoCheckerModuleCategory.Digital && !IsOutput && oldDataValue != DataValue && logEvent)
                LogValueChangedEvent();
        }

        private void LogValueChangedEvent()
        {
            // before renders the current DataValue as "1" or "0", and after holds its opposite.
            // They are passed to BitChangedEvent in the order after, before.
            var before = DataValue ? "1" : "0";
            var after = DataValue ? "0" : "1";

            // The byte index is computed from BitOffset, the same way as the bit index.
            var @event = new BitChangedEvent(Module.Device, Module.Module, IsOutput, BitOffset/8, BitOffset%8, after, before);
            Module.EventLogger.LogEvent(@event);
        }
    }
}
