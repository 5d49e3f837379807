/*
 * Declares two event argument classes for the end of a device or module operation: one reports a
 * failure with its FailureType, the other a completion, and both carry the operation, scanner
 * response and CommunicationTicket.
 */
namespace Dorroro.Common.Events
{
    using System;
    using Common.CommunicationManager;
    using Dorroro.Domain;
    using Velteza.Scanner.Domain;

    public class CommunicationFailureEventArgs : EventArgs
    {
        public FailureType TypeOfFailure { get; set; }

        public Operation OperationType { get; set; }

        public IPnInterfaceBase Device { get; set; }

        public IModule Module { get; set; }

        public CommunicationTicket Ticket { get; set; }

        public ScannerResponse Response { get; set; }
    }

    public class CommunicationFinishedEventArgs : EventArgs
    {
        public IPnInterfaceBase Device { get; set; }

        public IModule Module { get; set; }

        public Operation OperationType { get; set; }

        public ScannerResponse Response { get; set; }

        public CommunicationTicket Ticket { get; set; }
    }
}
