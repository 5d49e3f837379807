namespace Velteza.Oms.Domain
{
    /// <summary>
    /// One decoded entry of a controller's diagnostic buffer; an outgoing entry ends the event an
    /// incoming entry of the same type, category, slot and channel started.
    /// </summary>
    public class OmsLogEntry
    {
        public string Description { get; set; }

        public int SlotNumber { get; set; }

        public int ChannelNumber { get; set; }

        public int Type { get; set; }

        public int Category { get; set; }

        public bool IsOutgoing { get; set; }

        public bool ShowInDiagnostics { get; set; }
    }
}
