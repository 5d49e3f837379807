using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorroro.Utilities.SerializableCollections;
using Dorroro.IoModuleRanges;

namespace Dorroro.Gsdml
{
    /// <summary>
    /// An object of DataItem represents a data item of a GSD module, that contains all retrieved GSD parameters.
    /// </summary>
    public class DataItem : INotifyPropertyChanged
    {
        private ModuleParameterDataType dataType;

        /// <summary>
        /// Gets or sets the data type
        /// </summary>
        public ModuleParameterDataType DataType
        {
            get { return dataType; }
            set
            {
                dataType = value;
                OnPropertyChanged("DataType");
            }
        }

        private bool useAsBits;

        /// <summary>
        /// Gets or sets a value indicating whether the data item should be used as bits or not
        /// </summary>
        public bool UseAsBits
        {
            get { return useAsBits; }
            set
            {
                useAsBits = value;
                OnPropertyChanged("UseAsBits");
            }
        }

        private string description;

        /// <summary>
        /// Gets or sets the description of the data item
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        private string textId;

        public string TextId
        {
            get
            {
                return textId;
            }
            set
            {
                textId = value;
                OnPropertyChanged("TextId");
            }
        }

        /// <summary>
        /// Nothing here keeps this list in step with UseAsBits; callers fill it.
        /// </summary>
        private List<BitDataItem> bitDataItems;

        /// <summary>
        /// Gets or sets a list of bits of the data item. The bit list contains bits, if the UseAsBits property is set
        /// to true, otherwise the bit list is empty.
        /// </summary>
        public List<BitDataItem> BitDataItems
        {
            get { return bitDataItems; }
            set
            {
                bitDataItems = value;
                OnPropertyChanged("BitDataItems");
            }
        }

        /// <summary>
        /// Typed as object, so any value is accepted; nothing checks it against DataType.
        /// </summary>
        private Object val;

        /// <summary>
        /// Gets or sets the value of the data item.
        /// </summary>
        public Object Value
        {
            get { return val; }
            set
            {
                val = value;
                OnPropertyChanged("Value");
            }
        }

        private byte[] originalData;

        /// <summary>
        /// Gets or sets the original data as defined in the GSD file
        /// </summary>
        public byte[] OriginalData
        {
            get
            {
                return originalData;
            }
            set
            {
                originalData = value;
                OnPropertyChanged("OriginalData");
            }
        }

        /// <summary>
        /// Stored as assigned; nothing in this class derives it from OriginalData.
        /// </summary>
        private byte[] reversedData;

        /// <summary>
        /// Gets the reversed data of the data item.
        /// </summary>
        public byte[] ReversedData
        {
            get
            {
                return reversedData;
            }
            set
            {
                reversedData = value;
                OnPropertyChanged("ReversedData");
            }
        }

        /// <summary>
        /// Initializes a new instance of the DataItem class
        /// </summary>
        public DataItem()
        {
            // Starts with an empty list and zero-length arrays, so readers get empty values rather
            // than null until these are assigned.
            BitDataItems = new List<BitDataItem>();
            OriginalData = new byte[0];
            ReversedData = new byte[0];
        }

        private Dorroro.IoModuleRanges.Range range;

        /// <summary>
        /// Gets or sets the range
        /// </summary>
        public Range Range
        {
            get
            {
                return range;
            }
            set
            {
                range = value;
                OnPropertyChanged("Range");
            }
        }

        /// <summary>
        /// Stored as given; nothing here checks whether it counts bytes or bits.
        /// </summary>
        private int length;

        /// <summary>
        /// Containes the length in Bytes or Bit 
        /// </summary>
        public int Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
                OnPropertyChanged("Length");
            }
        }

        /// <summary>
        /// Initializes the structure of the data item. Depending on the data type the values byte array and bit list
        /// are initialized.
        /// </summary>
        private void SetDataItem()
        {
            int length = 0;

            switch (dataType)
            {
                case ModuleParameterDataType.Integer8:
                case ModuleParameterDataType.Unsigned8:
                    length = 1;
                    break;
                case ModuleParameterDataType.Integer16:
                case ModuleParameterDataType.Unsigned16:
                    length = 2;
                    break;
                case ModuleParameterDataType.Integer32:
                case ModuleParameterDataType.Unsigned32:
                case ModuleParameterDataType.F_MessageTrailer4Byte:
                    length = 4;
                    break;
                case ModuleParameterDataType.F_MessageTrailer5Byte:
                    length = 5;
                    break;
                case ModuleParameterDataType.Integer64:
                case ModuleParameterDataType.Unsigned64:
                    length = 8;
                    break;
                case ModuleParameterDataType.OctetString:
                    length = 16;
                    break;
                default:
                    throw new ArgumentException("Unknown data type (" + dataType.ToString() + ")");
            }

            OriginalData = new byte[length];
            ReversedData = new byte[length];
        }

        /// <summary>
        /// Equality covers DataType, UseAsBits, TextId and the bit list in order, using BitDataItem
        /// equality (offset and TextId). Value, Description, Length, Range and the byte arrays are
        /// ignored. BitDataItems must not be null.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as DataItem;
            if (other == null) {
                return false;
            }

            return DataType == other.DataType && UseAsBits == other.UseAsBits && TextId == other.TextId && BitDataItems.SequenceEqual(other.BitDataItems);
        }

        public override int GetHashCode() {
            unchecked {
                return 33 * Dorroro.Utilities.Extensions.CollectionExtensions.SequenceHashCode(BitDataItems) + DataType.GetHashCode() + (TextId == null ? 0 : TextId.GetHashCode()) + UseAsBits.GetHashCode();
            }
        }

        /// <summary>
        /// A plain event: a handler added twice is called twice, unlike in FConfigurationRecord.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on every set, even when the value is unchanged.
        /// </summary>
        private void OnPropertyChanged(string propertyName) {
            PropertyChangedEventArgs arg = new PropertyChangedEventArgs(propertyName);
            if (PropertyChanged != null) {
                PropertyChanged(this, arg);
            }
        }
    }

    /// <summary>
    /// Transfer form of DataItem with a ushort Length and its bits in BitDataItemGsdml form; it
    /// starts with an empty bit list.
    /// </summary>
    public class DataItemGsdml {
        public ModuleParameterDataType DataType { get; set; }
        public bool UseAsBits { get; set; }
        public string TextId { get; set; }
        public ushort Length { get; set; }
        public List<BitDataItemGsdml> BitDataItems { get; set; }

        public DataItemGsdml() {
            BitDataItems = new List<BitDataItemGsdml>();
        }
    }
}
