namespace Dorroro.Core.DcpManager.DcpSet.Domain
{
    /// <summary>
    /// Base of the set steps.
    /// </summary>
    public abstract class DcpSetState : IDcpSetState
    {
        public abstract void EnterState(DcpSetContext context);
    }
}
