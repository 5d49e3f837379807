namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    using Velteza.Scanner.Processing.Domain;

    /// <summary>
    /// A record of a submodule, read implicitly unless the request says otherwise; at most DataLength
    /// bytes are asked for. Requests for a fixed record set its index.
    /// </summary>
    public abstract class PnioRecordRequestParameters : CommunicationRequestParameters
    {
        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public ushort Index { get; set; }

        public uint DataLength { get; set; } = 0x8000;
    }
}
