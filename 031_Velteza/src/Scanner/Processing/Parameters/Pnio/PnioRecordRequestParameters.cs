namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    using Velteza.Scanner.Processing.Domain;

    /// <summary>
    /// An implicit read of one record of a submodule; at most DataLength bytes are asked for.
    /// </summary>
    public abstract class PnioRecordRequestParameters : CommunicationRequestParameters
    {
        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public abstract ushort Index { get; }

        public uint DataLength { get; set; } = 0x8000;
    }
}
