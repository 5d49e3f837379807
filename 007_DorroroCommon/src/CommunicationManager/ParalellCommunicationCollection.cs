/*
 * An observable collection that also carries a CommunicationTicket, created new for each
 * collection so every instance starts with its own ticket.
 */
namespace Dorroro.Common.CommunicationManager
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Marker class for parallel communications.
    /// </summary>
    public class ParalellCommunicationCollection<T> : ObservableCollection<T>
    {
        public ParalellCommunicationCollection()
        {
            this.Ticket = new CommunicationTicket();
        }

        /// <summary>
        /// The public setter lets the ticket be replaced after construction.
        /// </summary>
        public CommunicationTicket Ticket { get; set; }
    }
}
