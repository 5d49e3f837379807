namespace Velteza.Oms.OmsLogEntryDecoders.Factories
{
    using Velteza.Oms.Domain;
    using Velteza.Oms.OmsLogEntryDecoders.Domain;

    public class LogEntryDecoderFactory
    {
        public ILogEntryDecoder Create()
        {
            return new LogEntryDecoder();
        }

        /// <summary>
        /// Reads an S7 event ID: its top four bits are the event class, bit 8 is set while the
        /// event comes (clear when it goes), the low byte is the event number. Entries of the
        /// classes 3 (module faults, as pulled or plugged) and 8 (module diagnosis) belong to the
        /// diagnostics of the modules.
        /// </summary>
        private class LogEntryDecoder : ILogEntryDecoder
        {
            public OmsLogEntry Decode(ushort eventId, int slotNumber, int channelNumber, string text)
            {
                var category = eventId >> 12;
                return new OmsLogEntry
                {
                    Description = text,
                    SlotNumber = slotNumber,
                    ChannelNumber = channelNumber,
                    Category = category,
                    Type = eventId & 0xFF,
                    IsOutgoing = (eventId & 0x100) == 0,
                    ShowInDiagnostics = category == 3 || category == 8
                };
            }
        }
    }
}
