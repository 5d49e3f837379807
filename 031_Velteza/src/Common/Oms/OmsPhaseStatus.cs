namespace Velteza.Common.Oms
{
    /// <summary>
    /// The phase an OMS session is in while it connects to a CPU and prepares it.
    /// </summary>
    public enum OmsPhaseStatus
    {
        Connecting,
        FormattingMemoryCard,
        ReadingModules,
        Connected,
    }
}
