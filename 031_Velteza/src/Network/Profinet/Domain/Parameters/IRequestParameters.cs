namespace Velteza.Network.Profinet.Domain.Parameters
{
    using Velteza.Network.Profinet.Utilities;

    /// <summary>
    /// A request for the PROFINET manager.
    /// </summary>
    public interface IRequestParameters
    {
        PacketPriority Priority { get; set; }
    }
}
