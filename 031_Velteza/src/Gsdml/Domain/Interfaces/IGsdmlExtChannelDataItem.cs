namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A data item of the extended channel additional value of a diagnosis.
    /// </summary>
    public interface IGsdmlExtChannelDataItem
    {
        string Id { get; set; }

        string DataType { get; set; }

        int BitOffset { get; set; }

        int BitLength { get; set; }

        string Name { get; set; }
    }
}
