/*
 * Holds the state shared by record readers and writers. That state is the target interface, the
 * record address (API, slot, subslot, index) or a parameter object, the ticket that ties events to
 * a request, connection options and progress flags. Subclasses implement Start and raise the two
 * events.
 */
namespace Dorroro.Core.CommunicationManager
{
    using System;

    using Dorroro.Common.CommunicationManager;
    using Dorroro.Common.Events;
    using Dorroro.Domain;

    using Velteza.Scanner.Domain;

    public abstract class DeviceRecordHandler
    {
        public IPnInterfaceBase Device { get; internal set; }

        public IRecordParameters Parameters { get; internal set; }
        
        public int Slot { get; internal set; }

        public int Subslot { get; internal set; } 

        public int Api { get; internal set; }

        public int Index { get; internal set; }

        public int Length { get; internal set; }

        public string TracePath { get; internal set; }

        public int Id { get; internal set; }

        public CommunicationTicket Ticket { get; set; }

        public bool KeepConnection { get; internal set; }

        public bool ForceRefresh { get; internal set; }

        public bool WaitForFack { get; internal set; }

        public string ArUuid { get; set; }

        /// <summary>
        /// IsStarted and IsFinished are set only by subclasses, from Start and from their response
        /// or timeout handling.
        /// </summary>
        public bool IsFinished { get; protected set; }

        public bool IsStarted { get; protected set; }

        public abstract void Start();

        public abstract event EventHandler<CommunicationFailureEventArgs> CommunicationFailure;

        public abstract event EventHandler<CommunicationFinishedEventArgs> CommunicationFinished;
    }
}
