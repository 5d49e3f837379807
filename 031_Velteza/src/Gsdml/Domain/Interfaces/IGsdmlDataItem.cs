using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// One item of IO data.
    /// </summary>
    public interface IGsdmlDataItem
    {
        ModuleParameterDataType DataType { get; set; }

        ushort Length { get; set; }

        bool UseAsBits { get; set; }

        string Description { get; set; }

        string TextId { get; set; }

        /// <summary>
        /// BitDataItems has no setter; entries change through AddBitDataItem and RemoveBitDataItem.
        /// </summary>
        IList<IGsdmlBitDataItem> BitDataItems { get; }

        void AddBitDataItem(IGsdmlBitDataItem bitDataItem);

        void RemoveBitDataItem(IGsdmlBitDataItem bitDataItem);
    }
}
