namespace Velteza.Network.Profinet.Utilities
{
    /// <summary>
    /// The order in which queued requests go out: lower values first.
    /// </summary>
    public enum PacketPriority
    {
        RealTimeRedundant = 0,
        High = 1,
        Medium = 2,
        PriorityTwo = 3
    }
}
