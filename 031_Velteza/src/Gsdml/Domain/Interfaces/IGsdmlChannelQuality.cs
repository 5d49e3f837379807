namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// Position and format of a channel's quality bits.
    /// </summary>
    public interface IGsdmlChannelQuality
    {
        ushort BitOffset { get; set; }

        bool OppositeDirection { get; set; }

        byte Format { get; set; }
    }
}
