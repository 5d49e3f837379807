/*
 * Writes a fixed-layout ProfiEnergy command record to a device subslot and raises finished or
 * failure events tagged PEWriteData. The constructor builds a ten-byte RecordData that carries the
 * request id. It also routes the device's response to FrameCallback, which marks the write
 * finished and successful before notifying.
 */
using System;

using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;

using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;

using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager
{
    class ProfiEnergyCommandWriter : DeviceRecordWriter
    {
        public ProfiEnergyCommandWriter(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subslot, EServiceRequestId requestId, string tracePath, bool keepConnection, double timerInterval = 2000)
        {
            Device = device;
            Api = api;
            Slot = slot;
            Subslot = subslot;
            // The record index is the same for every command; only api, slot and subslot vary from
            // call to call.
            Index = 0x80A0;
            TracePath = tracePath;
            Ticket = ticket;
            Callback = FrameCallback;
            KeepConnection = keepConnection;
            Timer.Interval = timerInterval;

            // requestId is cast to Byte and placed as the fourth byte, while the other nine bytes
            // are the same for every request.
            RecordData = new Byte[]
                          {
                              0x08, 0x00, 0x00, (Byte)requestId, 0x01, 0x00, 0x05, 0xaf, 0x00, 0x00
                          };
        }

        /// <summary>
        /// The new modifier hides a base member of the same name, so the Callback assignment in the
        /// constructor binds this private method.
        /// </summary>
        private new void FrameCallback(ScannerResponse scannerResponse)
        {
            WriteFinished = true;
            WriteSuccessfuly = true;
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
                OperationType = Operation.PEWriteData,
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
                OperationType = Operation.PEWriteData,
                Response = scannerResponse,
                Ticket = Ticket
            };
            OnCommunicationFinished(args);
        }
    }
}
