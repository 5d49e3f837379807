/*
 * Defines an IO-Link phase that links to a next phase, advances through Progress and carries a
 * flag for closing the connection.
 */
namespace Dorroro.Core.IoLink.Interfaces
{
    public interface IIolPhase
    {
        bool CloseConnection { get; set; }
        IIolPhase NextPhase { get; }

        IIolPhase RegisterNextPhase(IIolPhase nextPhase);
        void Progress();
    }
}
