namespace Velteza.Network.Profinet.Domain.Parameters.Pnio
{
    using System;

    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Network.Profinet.Utilities;

    /// <summary>
    /// A record request over an established AR, with the callbacks its answer goes to.
    /// </summary>
    public interface IArRecordRequestParameters : IRequestParameters
    {
        /// <summary>
        /// Receives the answer to the record request.
        /// </summary>
        Action<IPacketResponse> ResponseCallback { get; set; }

        /// <summary>
        /// The error and time-out callbacks get the request parameters back rather than a response,
        /// so the caller can tell which request failed.
        /// </summary>
        Action<IRequestParameters> ErrorCallback { get; set; }

        Action<IRequestParameters> TimedOutCallback { get; set; }

        uint Api { get; set; }

        ushort Slot { get; set; }

        ushort Subslot { get; set; }

        ushort Index { get; set; }
    }

    public interface IArReadRequestParameters : IArRecordRequestParameters
    {
        /// <summary>
        /// Only reads carry a length. Writes carry their bytes in Data instead.
        /// </summary>
        uint DataLength { get; set; }
    }

    public interface IArWriteRequestParameters : IArRecordRequestParameters
    {
        byte[] Data { get; set; }
    }

    /// <summary>
    /// Holds the address and callbacks common to reads and writes. Only the read and write
    /// subclasses can be created.
    /// </summary>
    public abstract class ArRecordRequestParameters : IArRecordRequestParameters
    {
        public PacketPriority Priority { get; set; }

        public Action<IPacketResponse> ResponseCallback { get; set; }

        public Action<IRequestParameters> ErrorCallback { get; set; }

        public Action<IRequestParameters> TimedOutCallback { get; set; }

        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public ushort Index { get; set; }
    }

    public class ArReadRequestParameters : ArRecordRequestParameters, IArReadRequestParameters
    {
        public uint DataLength { get; set; }
    }

    public class ArWriteRequestParameters : ArRecordRequestParameters, IArWriteRequestParameters
    {
        public byte[] Data { get; set; }
    }
}
