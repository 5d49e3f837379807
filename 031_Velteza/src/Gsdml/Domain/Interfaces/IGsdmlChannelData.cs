namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// Position of a channel's value in the IO data.
    /// </summary>
    public interface IGsdmlChannelData
    {
        ushort BitOffset { get; set; }

        ushort BitLength { get; set; }
    }
}
