/*
 * Holds one module parameter for configuration: data type, byte and bit position, current and
 * default value, allowed and limited allowed value maps, numeric bounds, help text and grouping
 * strings. Every settable property except Ranges stores into its field and then raises
 * PropertyChanged with its own name, so bound views refresh after each assignment. The derived
 * flags IsDouble, IsUnsigned, IsText and HasAllowedValuesSet store nothing and read DataType or
 * AllowedValues each time they are asked.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Dorroro.IoModuleRanges;
using Dorroro.Utilities.SerializableCollections;

namespace Dorroro.Gsdml
{
    [Serializable]
    public class ModuleParameter : INotifyPropertyChanged
    {
        private ModuleParameterDataType dataType;
        private string description;
        private string textId;
        private int byteOffset;
        private int bitOffset;
        private int bitLength;
        private object val;
        private bool changeable;

        private bool visible;

        private SerializableDictionary<string, string> allowedValues;

        private SerializableDictionary<string, string> limitedAllowedValues;

        private object defaultValue;

        private bool hasLimitedAllowedValues;

        private object lowerValueBound;

        private object upperValueBound;

        private string help;

        private string valueItemTarget;

        /// <summary>
        /// Marked NonSerialized, so subscribers are not written out and an instance restored by
        /// binary serialization starts with no handlers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;
        private string id;
        private string group;
        private string moduleGroup;

        /// <summary>
        /// Constructs a new instance
        /// </summary>
        public ModuleParameter()
        {
            // HasAllowedValuesSet reads AllowedValues.Keys directly, so the map is created up
            // front and must stay non-null for that property to work.
            this.allowedValues = new SerializableDictionary<string, string>();
            this.limitedAllowedValues = new SerializableDictionary<string, string>();
            // The bounds start as boxed double.MinValue and double.MaxValue whatever DataType is,
            // so until set they are doubles even for integer or text parameters.
            this.LowerValueBound = double.MinValue;
            this.UpperValueBound = double.MaxValue;
            // These four strings start empty rather than null; Help, ValueItemTarget, Value and
            // DefaultValue are not set here and stay null.
            this.Id = string.Empty;
            this.TextId = string.Empty;
            this.Description = string.Empty;
            this.Group = string.Empty;
            this.ModuleGroup = string.Empty;
        }

        public ModuleParameterDataType DataType
        {
            get
            {
                return this.dataType;
            }

            set
            {
                this.dataType = value;
                // Each setter passes a literal name that must match the property name exactly, or
                // listeners bound to that property will not see the change.
                this.OnPropertyChanged("DataType");
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public string TextId
        {
            get
            {
                return this.textId;
            }

            set
            {
                this.textId = value;
                this.OnPropertyChanged("TextId");
            }
        }

        public int ByteOffset
        {
            get
            {
                return this.byteOffset;
            }

            set
            {
                this.byteOffset = value;
                this.OnPropertyChanged("ByteOffset");
            }
        }

        public int BitOffset
        {
            get
            {
                return this.bitOffset;
            }

            set
            {
                this.bitOffset = value;
                this.OnPropertyChanged("BitOffset");
            }
        }

        public int BitLength
        {
            get
            {
                return this.bitLength;
            }

            set
            {
                this.bitLength = value;
                this.OnPropertyChanged("BitLength");
            }
        }

        public object Value
        {
            // The getter reads through GetValue, which returns the stored object unchanged, while
            // the setter writes the field directly and notifies.
            get { return this.GetValue(); }
            set
            {
                this.val = value;
                this.OnPropertyChanged("Value");
            }
        }

        public bool Changeable
        {
            get
            {
                return this.changeable;
            }

            set
            {
                this.changeable = value;
                this.OnPropertyChanged("Changeable");
            }
        }

        public bool Visible
        {
            get
            {
                return this.visible;
            }

            set
            {
                this.visible = value;
                this.OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing or reading this map; the same holds for
        /// LimitedAllowedValues and Ranges.
        /// </summary>
        [XmlIgnore]
        public SerializableDictionary<string,string> AllowedValues
        {
            get
            {
                return this.allowedValues;
            }
            set
            {
                this.allowedValues = value;
                OnPropertyChanged("AllowedValues");
            }
        }

        [XmlIgnore]
        public SerializableDictionary<string, string> LimitedAllowedValues
        {
            get
            {
                return this.limitedAllowedValues;
            }
            set
            {
                this.limitedAllowedValues = value;
                this.OnPropertyChanged("LimitedAllowedValues");
            }
        }

        public object DefaultValue
        {
            get
            {
                return this.defaultValue;
            }

            set
            {
                this.defaultValue = value;
                this.OnPropertyChanged("DefaultValue");
            }
        }

        public bool HasLimitedAllowedValues
        {
            get
            {
                return this.hasLimitedAllowedValues;
            }

            set
            {
                this.hasLimitedAllowedValues = value;
                this.OnPropertyChanged("HasLimitedAllowedValues");
            }
        }

        /// <summary>
        /// True as soon as the map has one key, for example a single entry mapping an id to its
        /// text; it raises no notification when entries are added or removed.
        /// </summary>
        public bool HasAllowedValuesSet { get => AllowedValues.Keys.Count > 0; }

        public object LowerValueBound
        {
            get { return this.lowerValueBound; }
            set
            {
                this.lowerValueBound = value;
                this.OnPropertyChanged("LowerValueBound");
            }
        }

        public object UpperValueBound
        {
            get { return this.upperValueBound; }
            set
            {
                this.upperValueBound = value;
                this.OnPropertyChanged("UpperValueBound");
            }
        }

        public string Help
        {
            get
            {
                return this.help;
            }

            set
            {
                this.help = value;
                this.OnPropertyChanged("Help");
            }
        }

        public string ValueItemTarget
        {
            get
            {
                return this.valueItemTarget;
            }

            set
            {
                this.valueItemTarget = value;
                this.OnPropertyChanged("ValueItemTarget");
            }
        }

        /// <summary>
        /// Unlike the other settable properties, Ranges raises no PropertyChanged and is not
        /// created in the constructor, so it is null until assigned.
        /// </summary>
        [XmlIgnore]
        public SerializableDictionary<int, Range> Ranges { get; set; }

        private object GetValue()
        {
            return this.val;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Removing before adding keeps each handler at most once: subscribing the same
                // handler twice and unsubscribing it once leaves no copy attached.
                this.propertyChanged -= value;
                this.propertyChanged += value;
            }
            remove
            {
                this.propertyChanged -= value;
            }
        }

        public bool IsDouble
        {
            get
            {
                // True only for Float32 and Float64; every other data type, including the integer
                // ones, gives false.
                return DataType == ModuleParameterDataType.Float32 || DataType == ModuleParameterDataType.Float64;
            }
        }

        public bool IsUnsigned
        {
            get
            {
                // Covers the four unsigned widths; signed integers, floats and strings give false.
                return DataType == ModuleParameterDataType.Unsigned16 || DataType == ModuleParameterDataType.Unsigned32 || DataType == ModuleParameterDataType.Unsigned64 || DataType == ModuleParameterDataType.Unsigned8;
            }
        }

        public bool IsText
        {
            get
            {
                // Only VisibleString counts as text here.
                return DataType == ModuleParameterDataType.VisibleString;
            }
        }

        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

  
        public string Group
        {
            get
            {
                return this.group;
            }

            set
            {
                this.group = value;
                this.OnPropertyChanged("Group");
            }
        }

        public string ModuleGroup
        {
            get
            {
                return this.moduleGroup;
            }

            set
            {
                this.moduleGroup = value;
                this.OnPropertyChanged("ModuleGroup");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The event arguments are built on every call, then handed to subscribers with this
            // instance as sender only when at least one handler is attached.
            var handler = new PropertyChangedEventArgs(propertyName);
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, handler);
            }
        }
    }

}
