namespace Velteza.Network.Communication.PacketCommunication.Domain
{
    using System.Collections.Generic;

    /// <summary>
    /// The frames of one exchange and where they were captured.
    /// </summary>
    public interface IPacketResponse
    {
        IList<IPacketData> Requests { get; }

        IList<IPacketData> Responses { get; }

        ICaptureData CaptureData { get; }

        /// <summary>
        /// The request that was answered.
        /// </summary>
        Velteza.Network.Profinet.Domain.Parameters.IRequestParameters Parameters { get; }
    }
}
