/*
 * Declares a class with no members beyond a constructor that does nothing.
 */
namespace Dorroro.Common.CommunicationManager
{
    public class CommunicationTicket
    {
        public CommunicationTicket()
        {
        }
    }
}
