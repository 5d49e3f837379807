/*
 * Keeps a table of outstanding communication requests. Each entry ties a ticket, module, operation
 * and parallel flag to a list of request parameter objects. The table finds an entry either by one
 * of its parameter objects or by its ticket, and holds the base table's CollectionLock while it
 * searches. An entry counts as processed once every parameter object has been removed from it.
 */
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Dorroro.Scanner.DataStructures;
using Velteza.Common.Interfaces;
using Velteza.Network.Communication.PacketCommunication.Domain;
using Velteza.Scanner.Processing.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Core.CommunicationManager.Domain
{
    public class CommunicationManagerRequestTable : DataTable<CommunicationManagerRequestTableEntry>
    {
        /// <summary>
        /// Returns the first entry whose parameter list contains the given object, compared with
        /// Equals. If several entries hold equal parameters, the one earliest in Entries wins, and
        /// the method returns false when none match.
        /// </summary>
        public bool TryGetEntryByParameters(ICommunicationRequestParameters parameters, out CommunicationManagerRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                entry = Entries.FirstOrDefault(p => p.RequestParameters.Contains(parameters));
                return entry != null;
            }
        }

        public bool TryGetEntryByTicket(CommunicationTicket ticket, out CommunicationManagerRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Equals is called on the passed ticket, so ticket must not be null.
                entry = Entries.FirstOrDefault(p => ticket.Equals(p.Ticket));
                return entry != null;
            }
        }
    }

    public class CommunicationManagerRequestTableEntry : DataTableEntry
    {
        /// <summary>
        /// Each entry has its own lock for additions and removals on its parameter list, separate
        /// from the table's CollectionLock.
        /// </summary>
        private readonly object locker = new object();

        public CommunicationManagerRequestTableEntry(CommunicationTicket ticket, ICommunicationRequestParameters requestParameters, Operation operationType, IModule module, bool isParalel)
        {
            Ticket = ticket;
            Module = module;
            Operation = operationType;
            IsParallel = isParalel;

            // The list starts with exactly one parameter object, so a new entry is never processed
            // on creation.
            RequestParameters = new List<ICommunicationRequestParameters>();
            lock (locker)
            {
                RequestParameters.Add(requestParameters);
            }
        }

        public CommunicationTicket Ticket { get; }

        public IModule Module { get; }

        public Operation Operation { get; }

        public IList<ICommunicationRequestParameters> RequestParameters { get; }

        /// <summary>
        /// Turns true when the list becomes empty. For example, an entry created with one parameter
        /// object becomes processed after RemoveRequestParameters removes that object.
        /// </summary>
        public bool IsProcessed { get { return !RequestParameters.Any(); } }

        public bool IsParallel { get; private set; }

        public void AddRequestParameters(ICommunicationRequestParameters requestParameters)
        {
            lock (locker)
            {
                RequestParameters.Add(requestParameters);
            }
        }

        public void RemoveRequestParameters(ICommunicationRequestParameters requestParameters)
        {
            lock (locker)
            {
                RequestParameters.Remove(requestParameters);
            }
        }
    }
}
