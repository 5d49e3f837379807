namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A channel of IO data.
    /// </summary>
    public interface IGsdmlChannel
    {
        IGsdmlChannelData Data { get; set; }

        IGsdmlChannelQuality Quality { get; set; }
    }
}
