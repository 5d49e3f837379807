using Velteza.Gsdml.Domain.Interfaces;

namespace Velteza.Gsdml.Domain.Models
{
    /// <summary>
    /// A data item of the extended channel additional value of a diagnosis (ExtChannelAddValue/DataItem).
    /// </summary>
    public class GsdmlExtChannelDataItem : IGsdmlExtChannelDataItem
    {
        public string Id { get; set; }

        public string DataType { get; set; }

        public int BitOffset { get; set; }

        public int BitLength { get; set; }

        public string Name { get; set; }
    }
}
