using System.ComponentModel;
using System.Windows;
using Dorroro.EventLogging.Events;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop.ModuleTemplates.ASiModule.ViewModels
{
    /// <inheritdoc />
    /// <summary>
    /// Representing a single bit
    /// </summary>
    public class ASiDataViewModel : ChannelViewModelBase
    {
        /// <summary>
        /// Flag which determines if this is an output
        /// </summary>
        bool isOutput;

        /// <summary>
        /// Underling DataItem
        /// </summary>
        DataItem dataItem;

        /// <summary>
        /// Offset of the current bit
        /// </summary>
        int bitOffset;

        /// <summary>
        /// Value of the current bit
        /// </summary>
        bool dataValue;

        /// <summary>
        /// Absolute index of the bit in the overall IO data of the ASI module
        /// </summary>
        int absoluteDataIndex;

        /// <summary>
        /// Locks the updating of the underling IO data. This is used so that
        /// only one event is changed when the database is updated.
        /// </summary>
        bool lockSettings;

        /// <summary>
        /// Locks the value changes. This is used so that one event is
        /// fired.
        /// </summary>
        bool lockUpdate;

        /// <summary>
        /// Byte index of the bit
        /// </summary>
        int byteIndex;

        /// <summary>
        /// Byte offset of the bit in the ASI slave module.
        /// </summary>
        int byteOffset;

        /// <summary>
        /// Is visible flag
        /// </summary>
        bool isVisible;

        /// <summary>
        /// Slave address
        /// </summary>
        string slaveAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="ASiDataViewModel" /> class.
        /// </summary>
        public ASiDataViewModel(DataItem dataItem, int bitOffset, int byteOffset, bool isOutput, IoCheckerModule module)
        {
            Module = module;
            BitOffset = bitOffset;
            ByteOffset = byteOffset;
            DataItem = dataItem;
            IsOutput = isOutput;
            IsVisible = true;

            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                DataItem, "PropertyChanged", ValuePropertyChanged);
            // The initial read does not log, so bit models do not report changes when first
            // created.
            UpdateValue(false);

            // Weak handlers are used, and the module's RemoveHandlers event detaches them
            // explicitly.
            WeakEventManager<IoCheckerModule, System.EventArgs>.AddHandler(
                Module, "RemoveHandlers", ModuleRemoveHandlers);
        }

        void ModuleRemoveHandlers(object sender, System.EventArgs e)
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(
                DataItem, "PropertyChanged", ValuePropertyChanged);
            WeakEventManager<IoCheckerModule, System.EventArgs>.RemoveHandler(
                Module, "RemoveHandlers", ModuleRemoveHandlers);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is output.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is output; otherwise, <c>false</c>.
        /// </value>
        public override bool IsOutput
        {
            get => isOutput;
            set
            {
                isOutput = value;
                OnPropertyChanged("IsOutput");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Gets or sets the data item.
        /// </summary>
        /// <value>The data item.</value>
        public DataItem DataItem
        {
            get => dataItem;
            set
            {
                dataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        /// <summary>
        /// Gets or sets the bit offset.
        /// </summary>
        /// <value>The bit offset.</value>
        public int BitOffset
        {
            get => bitOffset;
            set
            {
                bitOffset = value;
                OnPropertyChanged("BitOffset");
            }
        }

        /// <summary>
        /// Gets or sets the byte offset.
        /// </summary>
        /// <value>The byte offset.</value>
        public int ByteOffset
        {
            get => byteOffset;
            set
            {
                byteOffset = value;
                OnPropertyChanged("ByteOffset");
            }
        }

        /// <summary>
        /// Gets or sets the data value.
        /// </summary>
        /// <value>The data value.</value>
        public bool DataValue
        {
            get => dataValue;
            set
            {
                dataValue = value;
                // Writes to the device data only for user changes. Reads from DataItem set
                // lockSettings and skip this.
                if (!lockSettings)
                {
                    SetDataValue();
                }

                OnPropertyChanged("DataValue");
            }
        }

        /// <summary>
        /// Gets or sets the index of the absolute data.
        /// </summary>
        /// <value>The index of the absolute data.</value>
        public int AbsoluteDataIndex
        {
            get => absoluteDataIndex;
            set
            {
                absoluteDataIndex = value;
                OnPropertyChanged("AbsoluteDataIndex");
            }
        }

        /// <summary>
        /// Gets or sets the index of the byte.
        /// </summary>
        /// <value>The index of the byte.</value>
        public int ByteIndex
        {
            get => byteIndex;
            set
            {
                byteIndex = value;
                OnPropertyChanged("ByteIndex");
            }
        }

        /// <summary>
        /// Gets or sets the slave address.
        /// </summary>
        /// <value>The slave address.</value>
        public string SlaveAddress
        {
            get => slaveAddress;
            set
            {
                slaveAddress = value;
                OnPropertyChanged("SlaveAddress");
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the DataItem. Event will be called when the underlying data change is called.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        public void ValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                return;
            }

            if (lockUpdate)
            {
                return;
            }

            if (lockSettings)
            {
                return;
            }

            // A changed value from the device is logged only if this bit's value actually
            // differed.
            UpdateValue(true);
        }

        /// <summary>
        /// Updates the value.
        /// </summary>
        /// <param name="logEvent">if set to <c>true</c> [log event].</param>
        public void UpdateValue(bool logEvent)
        {
            lockSettings = true;

            var oldValue = DataValue;

            if (DataItem.DataType == ModuleParameterDataType.OctetString)
            {
                ProcessOctetString();
            }

            var newValue = DataValue;

            if (logEvent && oldValue != newValue)
            {
                LogValueChangedEvent();
            }

            lockSettings = false;
        }

        void ProcessOctetString()
        {
            if (DataItem.Value == null)
            {
                // A missing buffer is replaced with zeros of the item's length before any bit is
                // read.
                DataItem.Value = new byte[DataItem.Length];
            }

            if (DataItem.Value == null || DataItem.Value.GetType() != typeof(byte[]))
            {
                return;
            }

            var value = (byte[]) DataItem.Value;
            if (value != null)
            {
                // ByteOffset must be below the buffer length, or this throws
                // IndexOutOfRangeException.
                DataValue = GetBitData(value[ByteOffset], BitOffset);
            }
        }

        void SetDataValue()
        {
            lockUpdate = true;
            if (DataItem.DataType == ModuleParameterDataType.OctetString)
            {
                // The byte array is modified in place, then reassigned so DataItem raises its
                // change notification.
                var value = (byte[]) DataItem.Value;
                if (value != null)
                {
                    value[ByteOffset] = SetBitData(value[ByteOffset], BitOffset);
                    DataItem.Value = value;
                }
            }

            lockUpdate = false;
            // Logged after the write and unlocked, on every user change even if the bit was
            // already in that state.
            LogValueChangedEvent();
        }

        void LogValueChangedEvent()
        {
            var newValue = DataValue ? "1" : "0";
            // A bit has two states, so the old value is the inverse of the new one.
            var oldValue = DataValue ? "0" : "1";

            // Index 0 and index 32 ("0(A)" and "0B") are never logged.
            if (SlaveAddress == "0(A)" || SlaveAddress == "0B")
            {
                return;
            }

            var eventData = new BitChangedEvent(
                Module.Device, Module.Module, SlaveAddress, IsOutput, BitOffset % 4, oldValue,
                newValue);

            Module.EventLogger.LogEvent(eventData);
        }

        byte SetBitData(byte byteData, int bitOffset)
        {
            var value = byteData;

            if (DataValue)
            {
                value |= (byte) (1 << bitOffset);
            }
            else
            {
                value &= (byte) ~(1 << bitOffset);
            }

            return value;
        }

        bool GetBitData(byte byteData, int bitOffset)
        {
            var value = (byte) (byteData & (byte) (1 << bitOffset));
            var result = value >> bitOffset;

            return result == 1;
        }
    }
}
