namespace ModulesInterop.DataItemProcessing.Domain
{
    /// <summary>
    /// Turns the values of IO data items into their process data bytes and back, bit by bit or as
    /// a whole value.
    /// </summary>
    public interface IDataItemProcessor
    {
        /// <summary>
        /// The process data bytes of the item, most significant byte first, as PROFINET sends them.
        /// </summary>
        byte[] GetDataItemBytes(DataItemBytesData data);

        bool GetBitValue(DataItemBitValueData data);

        void SetBitValue(DataItemBitValueData data);

        /// <summary>
        /// Sets the item's value from a channel value in units (a number, or raw bytes).
        /// </summary>
        void SetDataItemUnits(DataItemUnitsData data);
    }
}
