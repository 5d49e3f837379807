/*
 * A concrete connect request that supplies DeviceRecordConnector with a device, trace path, AR
 * UUID and timeout, and reports completion or timeout as Operation.Connect.
 */
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager
{
    internal class GenericRecordConnector : DeviceRecordConnector
    {
        public GenericRecordConnector(CommunicationTicket ticket, IPnInterfaceBase device, string tracePath, double timerInterval = 2000,  string arUuid = "")
        {
            Device = device;
            TracePath = tracePath;
            Ticket = ticket;
            Callback = FrameCallback;
            KeepConnection = true;
            ArUuid = arUuid;
            // Replaces the base 2000 ms timeout, so the no-response failure fires after
            // timerInterval milliseconds.
            Timer.Interval = timerInterval;
        }

        #region Events handling
        private void FrameCallback(ScannerResponse scannerResponse)
        {
            // Setting ConnectFinished before the timer elapses stops the timeout handler from also
            // raising a failure; the handler still discards the callback.
            ConnectFinished = true;
            IsFinished = true;
            NotifyCommunicationFinished(scannerResponse);
        }
        #endregion

        internal override void NotifyCommunicationFailure(FailureType type)
        {
            var args = new CommunicationFailureEventArgs();
            args.TypeOfFailure = type;
            args.Device = Device;
            args.OperationType = Operation.Connect;
            args.Ticket = Ticket;
            OnCommunicationFailure(args);
        }

        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            var args = new CommunicationFinishedEventArgs();
            args.OperationType = Operation.Connect;
            args.Response = scannerResponse;
            args.Ticket = Ticket;
            OnCommunicationFinished(args);
        }
    }
}
