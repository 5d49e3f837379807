/*
 * Reads an arbitrary record without parsing it. The raw ScannerResponse is forwarded in
 * CommunicationFinished, tagged Operation.ReadGenericRecord, and a timeout or failure is reported
 * under the same operation. Neither event carries a module.
 */
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager
{
    internal class ImplicitGenericRecordReader : DeviceRecordReader
    {
        /// <summary>
        /// Addresses the record by explicit API, slot, subslot, index and length, with
        /// UseSupervisorAr false and the base timeout replaced by timerInterval.
        /// </summary>
        public ImplicitGenericRecordReader(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subslot, int index, int length, 
            string tracePath,  double timerInterval = 2000)
        {
            Device = device;
            Api = api;
            Slot = slot;
            Subslot = subslot;
            Index = index;
            Length = length;
            TracePath = tracePath;
            Callback = FrameCallback;
            UseSupervisorAr = false;
            Ticket = ticket;
            Timer.Interval = timerInterval;
        }

        /// <summary>
        /// An alternative that takes the address as IRecordParameters; it assigns none of the
        /// individual address fields or TracePath itself.
        /// </summary>
        public ImplicitGenericRecordReader(CommunicationTicket ticket, IPnInterfaceBase device, IRecordParameters parameters, double timerInterval = 2000)
        {
            Device = device;
            Parameters = parameters;            
            Callback = FrameCallback;
            UseSupervisorAr = false;
            Ticket = ticket;
            Timer.Interval = timerInterval;
        }

        private void FrameCallback(ScannerResponse scannerResponse)
        {
            // Any reply counts as success; interpreting its content is left to the event handlers.
            ReadFinished = true;
            ReadSuccessfuly = true;
            IsFinished = true;
            NotifyCommunicationFinished(scannerResponse);
        }

        internal override void NotifyCommunicationFailure(FailureType type)
        {
            var args = new CommunicationFailureEventArgs();
            args.TypeOfFailure = type;
            args.Device = Device;
            args.OperationType = Operation.ReadGenericRecord;
            args.Ticket = Ticket;
            OnCommunicationFailure(args);
        }

        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            var args = new CommunicationFinishedEventArgs();
            args.OperationType = Operation.ReadGenericRecord;
            args.Response = scannerResponse;
            args.Ticket = Ticket;
            OnCommunicationFinished(args);
        }
    }
}
