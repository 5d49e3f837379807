/*
 * Holds one typed data item: its data type, a value, raw and reversed byte buffers, a value range,
 * a text reference and optional bit sub-items. Each public property setter raises PropertyChanged
 * so bound listeners see every change. The explicit IGsdmlDataItem members reuse the same
 * properties, narrowing Length to ushort and exposing the bit items as a fresh list of interface
 * references. Bit items are changed through AddBitDataItem and RemoveBitDataItem, which accept
 * only concrete BitDataItem instances. Equality and hashing look only at data type, bit mode, text
 * id and bit items.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

using Velteza.Gsdml.Domain;
using Velteza.Gsdml.ValueItemRanges.Domain;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class DataItem : IGsdmlDataItem, INotifyPropertyChanged
    {
        #region Fields

        private ModuleParameterDataType dataType;
        /// <summary>
        /// Created empty by the constructor; the add and remove methods, Equals and GetHashCode all
        /// dereference it.
        /// </summary>
        private List<BitDataItem> bitDataItems;
        private object val;
        /// <summary>
        /// Starts as a zero-length array and is sized only by SetDataItem.
        /// </summary>
        private byte[] originalData;
        private byte[] reversedData;
        private IValueItemRange range;
        /// <summary>
        /// Stored as int, but the interface view narrows it to ushort.
        /// </summary>
        private int length;

        private bool useAsBits;

        private string description;

        private string textId;
       
        #endregion

        #region Properties

        public ModuleParameterDataType DataType
        {
            get { return dataType; }
            set 
            { 
                dataType = value; 
                OnPropertyChanged("DataType");
            }
        }

        public bool UseAsBits
        {
            get { return useAsBits; }
            set
            {
                useAsBits = value;
                OnPropertyChanged("UseAsBits");
            }
        }
        
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public string TextId
        {
            get { return textId; }
            set 
            { 
                textId = value; 
                OnPropertyChanged("TextId");
            }
        }

        public List<BitDataItem> BitDataItems
        {
            get { return bitDataItems; }
            set 
            { 
                bitDataItems = value; 
                OnPropertyChanged("BitDataItems");
            }
        }

        public Object Value
        {
            get { return val; }
            set 
            { 
                val = value; 
                OnPropertyChanged("Value");
            }
        }

        public byte[] OriginalData
        {
            get { return originalData; }
            set 
            { 
                originalData = value;
                OnPropertyChanged("OriginalData");
            }
        }

        public byte[] ReversedData
        {
            get { return reversedData; }
            set 
            { 
                reversedData = value;
                OnPropertyChanged("ReversedData");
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

        public int Length
        {
            get { return length; }
            set 
            { 
                length = value; 
                OnPropertyChanged("Length");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// In the default unchecked context the cast wraps out-of-range values, e.g. 70000 reads
        /// back as 4464 and -1 as 65535.
        /// </summary>
        ushort IGsdmlDataItem.Length
        {
            get { return (ushort)Length; }
            set { Length = value; }
        }

        ModuleParameterDataType IGsdmlDataItem.DataType
        {
            get { return DataType; }
            set { DataType = value; }
        }

        IList<IGsdmlBitDataItem> IGsdmlDataItem.BitDataItems
        {
            // Builds a new list on every get, so adding to the returned list leaves BitDataItems
            // unchanged.
            get { return BitDataItems.Cast<IGsdmlBitDataItem>().ToList(); }
        }

        /// <summary>
        /// The argument is an interface, so Contains resolves to the LINQ overload with the default
        /// equality comparer; an item equal to an existing one is skipped, and non-BitDataItem
        /// implementations are silently ignored.
        /// </summary>
        public void AddBitDataItem(IGsdmlBitDataItem bitDataItem)
        {
            if (!BitDataItems.Contains(bitDataItem))
            {
                var dataItem = bitDataItem as BitDataItem;
                if (dataItem != null)
                    BitDataItems.Add(dataItem);
            }
        }

        /// <summary>
        /// Removal also matches by equality, so the first equal entry is removed even if it is a
        /// different instance.
        /// </summary>
        public void RemoveBitDataItem(IGsdmlBitDataItem bitDataItem)
        {
            if (BitDataItems.Contains(bitDataItem))
            {
                var dataItem = bitDataItem as BitDataItem;
                if (dataItem != null)
                    BitDataItems.Remove(dataItem);
            }
        }

        #region Ctor

        /// <summary>
        /// Buffers start empty; setting DataType later does not resize them on its own.
        /// </summary>
        public DataItem()
        {
            BitDataItems = new List<BitDataItem>();
            OriginalData = new byte[0];
            ReversedData = new byte[0];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps the data type to its byte size, e.g. Float32 gives 4, TimeOfDay 5 and Ip 16, then
        /// allocates zeroed buffers, discarding any earlier contents.
        /// </summary>
        private void SetDataItem()
        {
            // Shadows the length field, so the Length property is not updated here.
            int length = 0;
            switch (dataType)
            {

                case ModuleParameterDataType.Boolean:
                case ModuleParameterDataType.Unsigned8:
                    length = 1;
                    break;
                case ModuleParameterDataType.Integer16:
                case ModuleParameterDataType.Unsigned16:
                    length = 2;
                    break;
                case ModuleParameterDataType.Integer32:
                case ModuleParameterDataType.Unsigned32:
                case ModuleParameterDataType.Float32:
                    length = 4;
                    break;
                case ModuleParameterDataType.TimeOfDay:
                    length = 5;
                    break;
                case ModuleParameterDataType.Integer64:
                case ModuleParameterDataType.Float64:
                    length = 8;
                    break;
                case ModuleParameterDataType.Ip:
                    length = 16;
                    break;
                default:
                    // Throws before either buffer is replaced, so an unknown type leaves the old
                    // buffers intact.
                    throw new ArgumentException("Unknown data type (" + dataType.ToString() + ")");
            }
            OriginalData = new byte[length];
            ReversedData = new byte[length];
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Value, Description, Range, Length and the byte buffers are not compared, so two items
        /// differing only in Value are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var dataItem = obj as DataItem;

            if (dataItem == null)
                return false;

            return dataType == dataItem.DataType &&
                    useAsBits == dataItem.UseAsBits &&
                    textId == dataItem.textId &&
                    BitDataItems.SequenceEqual(dataItem.BitDataItems);
        }

        public override int GetHashCode()
        {
            // Uses the same four members as Equals, keeping equal items on equal hashes; the sum
            // wraps on int overflow.
            return 33 * Dorroro.Utilities.Extensions.CollectionExtensions.SequenceHashCode(BitDataItems) + DataType.GetHashCode() + (textId != null ? textId.GetHashCode() : 0) + UseAsBits.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Fires on every set, even when the new value equals the old one.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            var eventArgs = new PropertyChangedEventArgs(propertyName);
            if (PropertyChanged != null)
                PropertyChanged(this, eventArgs);
        }
    }
}
