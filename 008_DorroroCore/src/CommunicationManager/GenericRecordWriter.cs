/*
 * Writes arbitrary record data to a device and reports the result with WriteRecordData as the
 * operation. The target is addressed either by API, slot, subslot and index or by an
 * IRecordParameters object. Any response delivered to FrameCallback counts as a successful write.
 */
namespace Dorroro.Core.CommunicationManager
{
    using Dorroro.Common.CommunicationManager;
    using Dorroro.Common.Events;
    using Dorroro.Domain;

    using Velteza.Scanner.Domain;

    internal class GenericRecordWriter : DeviceRecordWriter
    {
        public GenericRecordWriter(
            CommunicationTicket ticket, 
            IPnInterfaceBase device, 
            int api,
            int slot, 
            int subslot, 
            int index, 
            byte[] recordData, 
            string tracePath,
            bool keepConnection,
            double timerInterval = 2000,
            bool waitForFack = true,
            string arUuid = "")
        {
            this.Device = device;
            this.Api = api;
            this.Slot = slot;
            this.Subslot = subslot;
            this.Index = index;
            this.TracePath = tracePath;
            this.RecordData = recordData;
            this.Ticket = ticket;
            this.Callback = this.FrameCallback;
            KeepConnection = keepConnection;
            // The base constructor has already created the timer with 2000 ms, so this replaces
            // that interval with the caller's timeout.
            this.Timer.Interval = timerInterval;
            this.WaitForFack = waitForFack;
            this.ArUuid = arUuid;
        }

        /// <summary>
        /// This form leaves the address fields unset, so the base writer sends Parameters instead,
        /// and WaitForFack keeps the base default of true.
        /// </summary>
        public GenericRecordWriter(
            CommunicationTicket ticket, 
            IPnInterfaceBase device, 
            IRecordParameters parameters,
            double timerInterval = 2000)
        {
            this.Device = device;
            this.Parameters = parameters;
            this.Ticket = ticket;
            this.Callback = this.FrameCallback;
            this.Timer.Interval = timerInterval;
        }

        private void FrameCallback(ScannerResponse scannerResponse)
        {
            // Setting WriteFinished here, before the timer elapses, keeps the timeout handler from
            // reporting InputTimeout; the response itself is passed on unexamined.
            this.WriteFinished = true;
            this.WriteSuccessfuly = true;
            this.IsFinished = true;
            this.NotifyCommunicationFinished(scannerResponse);
        }

        internal override void NotifyCommunicationFailure(FailureType type)
        {
            var args = new CommunicationFailureEventArgs
                           {
                               TypeOfFailure = type, 
                               Device = this.Device, 
                               OperationType = Operation.WriteRecordData, 
                               Ticket = this.Ticket
                           };
            this.OnCommunicationFailure(args);
        }

        /// <summary>
        /// Finished events carry the raw response so that subscribers can inspect it themselves.
        /// </summary>
        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            var args =
                new CommunicationFinishedEventArgs
                    {
                        OperationType = Operation.WriteRecordData, 
                        Response = scannerResponse, 
                        Ticket = this.Ticket
                    };
            this.OnCommunicationFinished(args);
        }
    }
}
