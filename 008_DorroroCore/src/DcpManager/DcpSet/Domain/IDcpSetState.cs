/*
 * Defines a DCP set state that is entered with the shared set context.
 */
namespace Dorroro.Core.DcpManager.DcpSet.Domain
{
    public interface IDcpSetState
    {
        void EnterState(DcpSetContext context);
    }
}
