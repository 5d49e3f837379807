using Dorroro.Domain.Gsdml;

namespace ModulesInterop.DataItemProcessing.Domain
{
    /// <summary>
    /// The data item a processor call works on.
    /// </summary>
    public class DataItemBytesData
    {
        public DataItemBytesData(DataItem dataItem)
        {
            DataItem = dataItem;
        }

        public DataItem DataItem { get; private set; }
    }

    /// <summary>
    /// One bit of a data item: the byte counted from the item's first process data byte, and the
    /// bit in that byte.
    /// </summary>
    public class DataItemBitValueData : DataItemBytesData
    {
        public DataItemBitValueData(DataItem dataItem, int byteOffset, int bitOffset, bool value = false)
            : base(dataItem)
        {
            ByteOffset = byteOffset;
            BitOffset = bitOffset;
            Value = value;
        }

        public int ByteOffset { get; private set; }

        public int BitOffset { get; private set; }

        public bool Value { get; private set; }
    }

    /// <summary>
    /// A channel value in units for a data item.
    /// </summary>
    public class DataItemUnitsData : DataItemBytesData
    {
        public DataItemUnitsData(DataItem dataItem, object units)
            : base(dataItem)
        {
            Units = units;
        }

        public object Units { get; private set; }
    }
}
