/*
 * Reads a record from a device through the supervisor AR and raises finished or failure events
 * tagged as a generic read. Start in the base class starts the timer and the background worker,
 * and the worker passes FrameCallback to the device. A response marks the read done. If the timer
 * elapses first, ReadRecordNoResponse is raised through this class's failure override.
 */
using Dorroro.Common.CommunicationManager;
using System;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Velteza.Scanner.Domain;
using Dorroro.Core.CommunicationManager;

namespace Dorroro.Core.CommunicationManager
{
    internal class GenericRecordReader : DeviceRecordReader
    {
        public GenericRecordReader(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subslot, int index, int length, string tracePath, bool keepConnection, double timerInterval = 2000, string arUuid = "")
        {
            Device = device;
            Api = api;
            Slot = slot;
            Subslot = subslot;
            Index = index;
            Length = length;
            TracePath = tracePath;
            // Both constructors must set the callback, because the base worker throws
            // InvalidOperationException when it is null.
            Callback = FrameCallback;
            UseSupervisorAr = true;
            Ticket = ticket;
            KeepConnection = keepConnection;
            // Replaces the 2000 ms interval set by the base constructor, and must be set before
            // Start starts the timer.
            Timer.Interval = timerInterval;
            ArUuid = arUuid;
        }

        public GenericRecordReader(CommunicationTicket ticket, IPnInterfaceBase device, IRecordParameters parameters, double timerInterval = 2000)
        {
            Device = device;
            // Only the parameters object is set here, so when it is non-null the worker casts it
            // to IScannerRecordParameters to attach the callback.
            Parameters = parameters;
            Callback = FrameCallback;
            UseSupervisorAr = true;
            Ticket = ticket;
            Timer.Interval = timerInterval;
        }

        /// <summary>
        ///     Callbacks the specified scanner response.
        /// </summary>
        /// <param name="scannerResponse">The scanner response.</param>
        private void FrameCallback(ScannerResponse scannerResponse)
        {
            // Setting ReadFinished means a later timer elapse only discards the callback and
            // reports no failure.
            ReadFinished = true;
            ReadSuccessfuly = true;
            IsFinished = true;
            NotifyCommunicationFinished(scannerResponse);
        }

        /// <summary>
        /// notifies the service.
        /// </summary>
        internal override void NotifyCommunicationFailure(FailureType type)
        {
            var args = new CommunicationFailureEventArgs
            {
                TypeOfFailure = type,
                Device = Device,
                OperationType = Operation.GenericReadRecord,
                Ticket = Ticket
            };
            OnCommunicationFailure(args);
        }

        /// <summary>
        /// notifies the services.
        /// </summary>
        /// <param name="scannerResponse">Fwd_Scanner response frame.</param>
        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            var args = new CommunicationFinishedEventArgs
            {
                OperationType = Operation.GenericReadRecord,
                Response = scannerResponse,
                Ticket = Ticket
            };
            OnCommunicationFinished(args);
        }
    }
}
