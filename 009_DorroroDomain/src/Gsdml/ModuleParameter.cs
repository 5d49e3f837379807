/*
 * Describes one configurable module parameter: its data type, bit position, current and default
 * value, bounds and allowed values, with change notification on every setter but Ranges'. The
 * public properties use int and object types, while the explicit IGsdmlModuleParameter members
 * convert to uint, byte and double on each access, so both views share one set of fields. Bounds
 * default to the full double range, and IsDouble, IsUnsigned and IsText classify DataType for
 * callers.
 */
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Gsdml.ValueItemRanges.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Dorroro.Domain.Gsdml
{
    [Serializable]
    public class ModuleParameter : IGsdmlModuleParameter, INotifyPropertyChanged
    {
        #region Private

        private ModuleParameterDataType dataType;
        private string description;
        private string textId;
        private int byteOffset;
        private int bitOffset;
        private int bitLength;
        private Object val;
        private Boolean changeable;
        private Boolean visible;
        /// <summary>
        /// Both dictionaries start empty, so HasAllowedValuesSet reads false until keys are added.
        /// </summary>
        private Dictionary<string, string> allowedValues = new Dictionary<string, string>();
        private Dictionary<string, string> limitedAllowedValues = new Dictionary<string, string>();
        private Object defaultValue;
        private Boolean hasLimitedAllowedValues;
        private Object lowerValueBound;
        private Object upperValueBound;
        private string help;
        private string valueItemTarget;
        /// <summary>
        /// Excluded from binary serialization so subscribers are not stored with the object; after
        /// deserialization it is null, and OnPropertyChanged raises nothing until a handler
        /// subscribes again.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;
        private string id;
        private string group;
        private string moduleGroup;
        private ushort length;

        #endregion // Private

        #region Constructors

        public ModuleParameter()
        {
            // Stored as boxed doubles, which the interface bound getters need: their (Double)
            // unboxing throws InvalidCastException if a caller stores, say, a boxed int here.
            this.LowerValueBound = double.MinValue;
            this.UpperValueBound = double.MaxValue;
            // The string properties start empty rather than null; Help and ValueItemTarget are not
            // set here and stay null.
            Id = string.Empty;
            TextId = string.Empty;
            Description = string.Empty;
            Group = string.Empty;
            ModuleGroup = string.Empty;
        }

        #endregion Constructors

        #region Public Properties

        public ModuleParameterDataType DataType
        {
            get { return dataType; }
            // Each setter raises PropertyChanged with its property name even when the value is
            // unchanged.
            set { dataType = value; OnPropertyChanged(nameof(DataType)); }
        }
        public string Description
        {
            get { return description; }
            set { description = value; OnPropertyChanged(nameof(Description)); }
        }
        public string TextId
        {
            get { return textId; }
            set { textId = value; OnPropertyChanged(nameof(TextId)); }
        }
        public int ByteOffset
        {
            get { return byteOffset; }
            set { byteOffset = value; OnPropertyChanged(nameof(ByteOffset)); }
        }
        public int BitOffset
        {
            get { return bitOffset; }
            set { bitOffset = value; OnPropertyChanged(nameof(BitOffset)); }
        }
        public int BitLength
        {
            get { return bitLength; }
            set { bitLength = value; OnPropertyChanged(nameof(BitLength)); }
        }
        public object Value
        {
            // Reads through GetValue, which returns the stored object as is, with no conversion to
            // DataType.
            get { return GetValue(); }
            set { val = value; OnPropertyChanged(nameof(Value)); }
        }
        public bool Changeable
        {
            get { return changeable; }
            set { changeable = value; OnPropertyChanged(nameof(Changeable)); }
        }
        public bool Visible
        {
            get { return visible; }
            set { visible = value; OnPropertyChanged(nameof(Visible)); }
        }
        [XmlIgnore]
        public Dictionary<string, string> AllowedValues
        {
            get { return allowedValues; }
            set { allowedValues = value; OnPropertyChanged(nameof(AllowedValues)); }
        }
        [XmlIgnore]
        public Dictionary<string, string> LimitedAllowedValues
        {
            get { return limitedAllowedValues; }
            set { limitedAllowedValues = value; OnPropertyChanged(nameof(LimitedAllowedValues));}
        }
        public object DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; OnPropertyChanged(nameof(DefaultValue)); }
        }
        public bool HasLimitedAllowedValues
        {
            get { return hasLimitedAllowedValues; }
            set { hasLimitedAllowedValues = value; OnPropertyChanged(nameof(HasLimitedAllowedValues)); }
        }
        public Boolean HasAllowedValuesSet
        {
            // Derived from AllowedValues, so no PropertyChanged is raised for it when keys are
            // added or removed.
            get { return allowedValues.Keys.Count > 0; }
        }
        public object LowerValueBound
        {
            get { return lowerValueBound; }
            set { lowerValueBound = value; OnPropertyChanged(nameof(LowerValueBound)); }
        }
        public object UpperValueBound
        {
            get { return upperValueBound; }
            set { upperValueBound = value; OnPropertyChanged(nameof(UpperValueBound)); }
        }
        public string Help
        {
            get { return help; }
            set { help = value; OnPropertyChanged(nameof(Help)); }
        }
        public string ValueItemTarget
        {
            get { return valueItemTarget; }
            set { valueItemTarget = value; OnPropertyChanged(nameof(ValueItemTarget)); }
        }
        /// <summary>
        /// Not initialized by the constructor, so it is null until assigned, and setting it raises
        /// no notification.
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, IValueItemRange> Ranges { get; set; }
        
        public string Id
        {
            get { return id; }
            set { id = value; OnPropertyChanged(nameof(Id)); }
        }

        public string Group
        {
            get { return group; }
            set { group = value; OnPropertyChanged("Group"); }
        }

        public string ModuleGroup
        {
            get { return moduleGroup; }
            set { moduleGroup = value; OnPropertyChanged(nameof(ModuleGroup)); }
        }

        public ushort Length
        {
            get { return length; }
            set { length = value; OnPropertyChanged(nameof(Length)); }
        }
        #endregion Public Properties

        #region PrivateMethods

        private object GetValue()
        {
            return val;
        }

        #endregion PrivateMethods

        #region Interface IGsdmlModuleParameter
        ModuleParameterDataType IGsdmlModuleParameter.DataType
        {
            get { return DataType; }
            set { DataType = value; }
        }

        UInt32 IGsdmlModuleParameter.ByteOffset
        {
            // In the default unchecked context the casts reinterpret the sign: ByteOffset -1 reads
            // as 4294967295, and writing 4294967295 stores -1.
            get { return (UInt32)ByteOffset; }
            set { ByteOffset = (int)value; }
        }

        Byte IGsdmlModuleParameter.BitOffset
        {
            // Keeps only the low 8 bits: BitOffset 260 reads as 4.
            get { return (byte)BitOffset; }
            set { BitOffset = value; }
        }

        Double IGsdmlModuleParameter.LowerValueBound
        {
            // Unboxes the stored object, so it must hold a double; see the constructor.
            get { return (Double)LowerValueBound; }
            set { LowerValueBound = value; }
        }

        Double IGsdmlModuleParameter.UpperValueBound
        {
            get { return (Double)UpperValueBound; }
            set { UpperValueBound = value; }
        }
        IDictionary<string, string> IGsdmlModuleParameter.AllowedValues
        {
            get { return AllowedValues; }
            // Only Dictionary<string, string> values are taken; null or another IDictionary
            // implementation leaves the current dictionary in place.
            set { if (value is Dictionary<string, string>) AllowedValues = value as Dictionary<string, string>; }
        }
        IDictionary<string, string> IGsdmlModuleParameter.LimitedAllowedValues
        {
            get { return LimitedAllowedValues; }
            set { if (value is Dictionary<string, string>) LimitedAllowedValues = value as Dictionary<string, string>; }
        }

        #endregion // Interface IGsdmlModuleParameter
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Removing before adding keeps a handler from being subscribed twice, so it runs once
            // per change however often it is added.
            add { propertyChanged -= value; propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        #endregion

        #region Public Properties
        public bool IsDouble
        {
            // True only for Float32 and Float64.
            get { return this.DataType == ModuleParameterDataType.Float32 || this.DataType == ModuleParameterDataType.Float64; }
        }

        public bool IsUnsigned
        {
            // Matches Unsigned8, Unsigned16, Unsigned32 and Unsigned64; any other DataType gives
            // false.
            get { return this.DataType == ModuleParameterDataType.Unsigned16 || this.DataType == ModuleParameterDataType.Unsigned32 || this.DataType == ModuleParameterDataType.Unsigned64 || this.DataType == ModuleParameterDataType.Unsigned8; }
        }

        public bool IsText
        {
            get { return this.DataType == ModuleParameterDataType.String; }
        }
        #endregion // Public Properties

        #region Private Methods
        private void OnPropertyChanged(string propertyName)
        {
            // Raises nothing when no handler is subscribed.
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // Private Methods

    }
}
