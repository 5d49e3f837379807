namespace Velteza.Oms.OmsLogEntryDecoders.Domain
{
    using Velteza.Oms.Domain;

    /// <summary>
    /// Turns an entry of a CPU's diagnostic buffer into a log entry.
    /// </summary>
    public interface ILogEntryDecoder
    {
        OmsLogEntry Decode(ushort eventId, int slotNumber, int channelNumber, string text);
    }
}
