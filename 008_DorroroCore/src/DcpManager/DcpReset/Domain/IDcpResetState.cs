/*
 * Defines a DCP reset state that is entered with the shared reset context.
 */
namespace Dorroro.Core.DcpManager.DcpReset.Domain
{
    public interface IDcpResetState
    {
        void EnterState(DcpResetContext context);
    }
}
