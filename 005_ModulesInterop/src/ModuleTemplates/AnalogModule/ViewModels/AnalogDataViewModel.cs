/*
 * View model for one analog data item of a module: a value with unit and bounds, editable when it
 * is an output. When the item's range has range values, raw item values are mapped to displayed
 * values through it. Otherwise values are shown raw within the limits of the item's data type. An
 * edit goes from DataValue to SetDataValue, which clamps it, converts it back to raw units, writes
 * the typed DataItem.Value and logs a ValueChangedEvent. Incoming changes arrive through weakly
 * subscribed PropertyChanged handlers on the item and the module.
 */
using Dorroro.EventLogging.Events;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common.Commands;
using Dorroro.Domain;
using Dorroro.IoModuleRanges;
using Velteza.Gsdml.ValueItemRanges.Domain;
using System;
using System.ComponentModel;
using System.Windows;

namespace ModulesInterop.ModuleTemplates.AnalogModule.ViewModels
{
    public class AnalogDataViewModel : ChannelViewModelBase, IAnalogChannel
    {
        private bool      isOutput;
        private DataItem  dataItem;
        private int       bitOffset;
        private double    dataValue;
        private string    unitName;
        private bool      isRangeAvailable;
        private double    upperBound;
        private double    lowerBound;
        private IValueItemRange range;
        private bool      isDataValueChanged;
        private bool      isLocked;
        private bool      isValueValid;
        private RelayCommand resetCommand;
        private bool      isActive;

        /// <summary>
        /// Direction as constructed; IsOutput can later be switched off by a deactivated range, and
        /// this value restores it on reactivation.
        /// </summary>
        private readonly bool isNativeOutput;
        private bool isOutOfRange;
        /// <summary>
        /// newValue and oldValue are display strings filled by TransformDataValue and read by
        /// LogValueChangedEvent, so they hold meaning only between those two calls.
        /// </summary>
        private string newValue;
        private string oldValue;
        private string channelIndex;
        private int absoluteDataIndex;
        private bool isDecimal;
        private bool isHorizontal;

        /// <summary>
        /// Setting false raises the notification and then throws; ValidateValue clamps first and
        /// only ever sets true.
        /// </summary>
        public bool IsValueValid
        {
            get { return isValueValid; }
            set { 
                isValueValid = value; 
                OnPropertyChanged("IsValueValid");

                if (!isValueValid)
                    throw new ArgumentException(Properties.Resources.Msg_ModuleInterop_ModuleTemplates_AnalogModule_ViewModels_AnalogData_InvalidValue);
            }
        }

        public AnalogDataViewModel(DataItem dataItem, bool isOutput, IoCheckerModule module)
        {
            // Locked first so the DataValue assignments made during construction are not counted
            // as pending edits.
            IsLocked = true;
            Module = module;
            DataItem = dataItem;
            IsOutput = isOutput;
            this.isNativeOutput = isOutput;
            IsValueValid = true;

            // Only Analog-category modules take the raw value here; others keep 0 unless a range
            // supplies a value in SetRange.
            if (Module.Category == IoCheckerModuleCategory.Analog)
                DataValue = Convert.ToDouble(DataItem.Value);

            IsActive = true;

            // Range values decide unit, bounds and scaled value; with none, the bounds come from
            // the data type and the unit shows as "--".
            if (DataItem.Range != null && DataItem.Range.RangeValues.Count > 0)
                SetRange();
            else
            {
                SetBounds();
                UnitName = "--";
            }

            // Runs after SetRange so that Range is already assigned and ranged values go through
            // it.
            UpdateValue();

            // Weak subscriptions keep the module and item from holding this view model alive
            // through their event lists.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Module, "PropertyChanged", Module_PropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(DataItem, "PropertyChanged", Value_PropertyChanged);

            // Cleared explicitly so a new view model starts with no pending edit.
            IsDataValueChanged = false;
        }

        public override bool IsOutput
        {
            get { return isOutput; }
            set 
            { 
                isOutput = value;
                OnPropertyChanged("IsOutput");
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

        public double DataValue
        {
            get { return dataValue; }
            set 
            { 
                dataValue = value;
                // An assignment counts as a pending edit only when unlocked, an output and the
                // module's AR is established; while locked, values pushed from the item never
                // raise IsDataValueChanged.
                if (!IsLocked && IsOutput && Module.StateManager.IsAREstablished)
                    IsDataValueChanged = true;

                OnPropertyChanged("DataValue");
            }
        }

        public bool IsDataValueChanged
        {
            get { return isDataValueChanged; }
            set
            {
                isDataValueChanged = value;
                OnPropertyChanged("IsDataValueChanged");
            }
        }

        public bool IsLocked
        {
            get { return isLocked; }
            set
            {
                isLocked = value;
                OnPropertyChanged("IsLocked");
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

        public string UnitName
        {
            get { return unitName; }
            set
            {
                unitName = value;
                OnPropertyChanged("UnitName");
            }
        }

        public bool IsRangeAvailable
        {
            get { return isRangeAvailable; }
            set
            {
                isRangeAvailable = value;
                OnPropertyChanged("IsRangeAvailable");
            }
        }

        public bool IsDecimal
        {
            get { return isDecimal; }
            set
            {
                isDecimal = value;
                OnPropertyChanged("IsDecimal");
            }
        }

        public double UpperBound
        {
            get { return upperBound; }
            set
            {
                upperBound = value;
                OnPropertyChanged("UpperBound");
            }
        }

        public double LowerBound
        {
            get { return lowerBound; }
            set
            {
                lowerBound = value;
                OnPropertyChanged("LowerBound");
            }
        }

        public IValueItemRange Range
        {
            get { return range; }
            set
            {
                range = value;
                OnPropertyChanged("Range");
            }
        }

        public bool IsOutOfRange
        {
            get { return isOutOfRange; }
            set
            {
                isOutOfRange = value;
                OnPropertyChanged("IsOutOfRange");
            }
        }

        public RelayCommand ResetCommand
        {
            get
            {
                // Created lazily on first access and reused afterwards.
                if (resetCommand == null)
                    resetCommand = new RelayCommand(p => ResetToDefault());

                return resetCommand;
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public bool IsHorizontal
        {
            get => this.isHorizontal;
            set
            {
                this.isHorizontal = value;
                this.OnPropertyChanged("IsHorizontal");
            }
        }

        public void ResetToDefault()
        {
            // With a range the default is the display value of raw 0, otherwise 0. SetDataValue
            // then unlocks and writes to the item only if this assignment counted as a pending
            // edit.
            if (DataItem.Range != null)
                DataValue = DataItem.Range.GetValue(0);
            else
                DataValue = 0;

            SetDataValue();
        }

        public void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                // Inputs always refresh from the item, outputs only while no AR is established, so
                // under a live connection an output keeps the value set here.
                if (!IsOutput || (IsOutput && !Module.StateManager.IsAREstablished))
                    UpdateValue();
            }

            if (e.PropertyName == "Range" && DataItem.Range != null)
            {
                // A range with ID "deactivated" makes the channel inactive and turns it into an
                // input; on reactivation the constructor's direction is restored.
                IsActive = DataItem.Range.RangeID != "deactivated";
                // Set before SetRange because SetRange reads IsOutput to choose the bounds.
                IsOutput = IsActive && isNativeOutput;

                if (DataItem.Range.RangeValues.Count > 0)
                    SetRange();
                else
                {
                    // Without range values the channel falls back to data-type bounds and drops
                    // Range, so UpdateValue and TransformDataValue work with raw values.
                    SetBounds();
                    UnitName = "--";
                    Range = null;
                    IsRangeAvailable = false;
                }
            }
        }

        private void Module_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsTasterModeEnabled")
            {
                // Any change of IsTasterModeEnabled on the module, whichever way, returns the
                // channel to its default.
                this.ResetToDefault();
            }
        }

        public void UpdateValue()
        {
            if (Range != null)
            {
                // DataItem.Value holds raw units; Range.GetValue turns them into the displayed
                // value.
                double units = Convert.ToDouble(DataItem.Value);
                DataValue = Range.GetValue(units);
                IsOutOfRange = DataItem.Range.IsOutOfRange;

                // Logging uses Range.OldLogValue as the previous value and then stores the current
                // one, so successive updates log from-to pairs; DataIndex 0 is skipped and other
                // indexes are logged one lower.
                if (IsActive && Range.IsLogNeeded)
                {
                    if (DataIndex > 0)
                    {
                        ValueChangedEvent e = new ValueChangedEvent(Module.Device, Module.Module, IsOutput, DataIndex - 1, Range.OldLogValue.ToString("0.##"),
                                                                    DataValue.ToString("0.##"), UnitName);
                        Module.EventLogger.LogEvent(e);
                    }

                    Range.OldLogValue = DataValue;
                }
            }
            else
                if (Module.Category == IoCheckerModuleCategory.Analog)
                DataValue = Convert.ToDouble(DataItem.Value);

            // Any value taken from the item clears the pending-edit flag.
            IsDataValueChanged = false;
        }

        public void SetRange()
        {
            // Reads DataItem.Range rather than Range, since Range is only assigned further down.
            double units = Convert.ToDouble(DataItem.Value);

            UnitName = DataItem.Range.ValueName;
            // Bounds depend on IsOutput, so direction must be settled before this call.
            UpperBound = DataItem.Range.GetMaxValue(IsOutput);
            LowerBound = DataItem.Range.GetMinValue(IsOutput);
            DataValue = DataItem.Range.GetValue(units);
            IsOutOfRange = DataItem.Range.IsOutOfRange;
            Range = DataItem.Range;
            IsRangeAvailable = true;
            // IsDecimal is read from Range, which must be assigned on the line above first.
            IsDecimal = Range.IsDecimal;
        }

        /// <summary>
        /// Unlocks the textbox for editing
        /// </summary>
        public void Unlock()
        {
            // Inputs stay locked, so DataValue changes on them never count as edits.
            if (IsOutput)
                IsLocked = false;
        }

        /// <summary>
        /// Checks the edited value and use it for further processing
        /// </summary>
        public void SetDataValue()
        {
            // Unlocks even for inputs or when nothing changed.
            IsLocked = false;

            if (IsOutput && IsDataValueChanged)
            {
                // Order matters: clamp first, then convert to raw units, write the item, log using
                // the strings built during conversion, and clear the flag last.
                ValidateValue();

                double units = TransformDataValue();
                SetDataItem(units);

                LogValueChangedEvent();
                
                IsDataValueChanged = false;
            }
        }
        
        /// <summary>
        /// Integer8 is stored as sbyte, the type DataItemProcessor gives it; Convert rounds to the
        /// nearest even integer, e.g. 2.5 becomes 2.
        /// </summary>
        private void SetDataItem(double units)
        {
            // Convert.ToX throws OverflowException when units lie outside the target type, so the
            // raw value must already fit the item's type.
            switch (DataItem.DataType)
            {
                case ModuleParameterDataType.Integer8:
                    DataItem.Value = Convert.ToSByte(units);
                    break;
                case ModuleParameterDataType.Unsigned8:
                    byte b = Convert.ToByte(units);
                    DataItem.Value = b;
                    break;
                case ModuleParameterDataType.Unsigned16:
                    ushort us = Convert.ToUInt16(units);
                    DataItem.Value = us;
                    break;
                case ModuleParameterDataType.Integer16:
                    short s = Convert.ToInt16(units);
                    DataItem.Value = s;
                    break;
                case ModuleParameterDataType.Unsigned32:
                    uint ui = Convert.ToUInt32(units);
                    DataItem.Value = ui;
                    break;
                case ModuleParameterDataType.Integer32:
                    int i = Convert.ToInt32(units);
                    DataItem.Value = i;
                    break;
                case ModuleParameterDataType.Unsigned64:
                    ulong ul = Convert.ToUInt64(units);
                    DataItem.Value = ul;
                    break;
                case ModuleParameterDataType.Integer64:
                    long l = Convert.ToInt64(units);
                    DataItem.Value = l;
                    break;
                // OctetString items are left unchanged.
                case ModuleParameterDataType.OctetString:
                    break;
                default:
                    throw new ArgumentException("Unknown data type (" + DataItem.DataType + ")");
            }
        }

        private double TransformDataValue()
        {
            double units;
            
            if (Range != null)
            {
                // The display value goes back to raw units, and the logged new value is rebuilt
                // from those units rather than taken from DataValue.
                units = Range.GetUnits(DataValue);
                newValue = Range.GetValue(units).ToString("0.##");
                // The old value is the item's current raw value, or raw 0 when it is null,
                // formatted with up to two decimals.
                oldValue = DataItem.Value == null ? Range.GetValue(0).ToString("0.##") : Range.GetValue(Convert.ToDouble(DataItem.Value)).ToString("0.##");
            }
            else
            {
                units = DataValue;
                // Without a range values are logged as whole numbers; Math.Round on a decimal
                // rounds half to even, e.g. 2.5 gives "2".
                newValue = Math.Round(Convert.ToDecimal(DataValue)).ToString("0");
                oldValue = DataItem.Value == null ? "0" : Math.Round(Convert.ToDecimal(DataItem.Value)).ToString("0");
            }

            return units;
        }
        
        private void LogValueChangedEvent()
        {
            //module analog input data starts from 0
            if (this.DataIndex > 0)
            {
                ValueChangedEvent e = new ValueChangedEvent(this.Module.Device, this.Module.Module, this.IsOutput, this.DataIndex - 1, oldValue, newValue, this.UnitName);
                Module.EventLogger.LogEvent(e);
            }
        }

        /// <summary>
        /// Checks if the value is inside of the bounds
        /// </summary>
        private void ValidateValue()
        {
            // Clamps instead of rejecting; e.g. 300 entered for an Unsigned8 item without range
            // becomes 255.
            if (DataValue > UpperBound)
                DataValue = UpperBound;

            if (DataValue < LowerBound)
                DataValue = LowerBound;

            IsValueValid = true;
        }

        /// <summary>
        /// Sets the upper and lower limits for types without ranges
        /// </summary>
        private void SetBounds()
        {
            // Bounds are stored as double, so the 64-bit limits are rounded; e.g. long.MaxValue
            // becomes 2^63 and ulong.MaxValue 2^64. OctetString leaves the earlier bounds
            // untouched, and unknown types throw.
            switch (DataItem.DataType)
            {
                case ModuleParameterDataType.Bit:
                    UpperBound = 1;
                    LowerBound = 0;
                    break;
                case ModuleParameterDataType.Unsigned8:
                    UpperBound = byte.MaxValue;
                    LowerBound = byte.MinValue;
                    break;
                case ModuleParameterDataType.Integer8:
                    UpperBound = sbyte.MaxValue;
                    LowerBound = sbyte.MinValue;
                    break;
                case ModuleParameterDataType.Unsigned16:
                    UpperBound = ushort.MaxValue;
                    LowerBound = ushort.MinValue;
                    break;
                case ModuleParameterDataType.Integer16:
                    UpperBound = short.MaxValue;
                    LowerBound = short.MinValue;
                    break;
                case ModuleParameterDataType.Unsigned32:
                    UpperBound = uint.MaxValue;
                    LowerBound = uint.MinValue;
                    break;
                case ModuleParameterDataType.Integer32:
                    UpperBound = int.MaxValue;
                    LowerBound = int.MinValue;
                    break;
                case ModuleParameterDataType.Unsigned64:
                    UpperBound = ulong.MaxValue;
                    LowerBound = ulong.MinValue;
                    break;
                case ModuleParameterDataType.Integer64:
                    UpperBound = long.MaxValue;
                    LowerBound = long.MinValue;
                    break;
                case ModuleParameterDataType.OctetString:
                    break;
                default:
                    throw new ArgumentException("Unknown data type (" + DataItem.DataType + ")");
            }
        }
    }
}
