namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A named bit of an IO data item.
    /// </summary>
    public interface IGsdmlBitDataItem
    {
        byte BitOffset { get; set; }

        string Description { get; set; }

        string TextId { get; set; }
    }
}
