/*
 * Reads a record back from the device's ProfiEnergy slot and hands the first returned value to the
 * data processor, then continues the chain with success. A response with a nonzero status is
 * retried after a 100 ms pause, up to five times, before the chain continues with a failure. A
 * communication failure continues with a failure at once.
 */
using System;
using System.Linq;
using System.Threading;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class ReadServiceRequestPhase : PePhaseBase
    {
        protected readonly IPeDataProcessor dataProcessor;
        protected IDevice peDevice;

        private byte counter;

        private readonly bool keepConnection;

        public ReadServiceRequestPhase(ICommunicationManager communicationManager, IPeDataProcessor dataProcessor) :
            base(communicationManager)
        {
            this.dataProcessor = dataProcessor ?? throw new ArgumentNullException(nameof(dataProcessor));
            // The two-argument constructor always keeps the connection open after the read.
            keepConnection = true;
        }

        public ReadServiceRequestPhase(ICommunicationManager communicationManager, IPeDataProcessor dataProcessor, bool keepConnection) :
            base(communicationManager)
        {
            this.dataProcessor = dataProcessor ?? throw new ArgumentNullException(nameof(dataProcessor));
            this.keepConnection = keepConnection;
        }

        public override void Process(IDevice dev)
        {
            peDevice = dev;
            // The API is taken from the module in the ProfiEnergy slot, or is 0 when no module has
            // that slot number.
            var module = peDevice.Modules.FirstOrDefault(m => m.SlotNumber == peDevice.ProfiEnergyData.ProfiEnergySlot);
            var api = (uint)(module?.Api ?? 0);
            CommunicationManager.GetGenericRecord(
                Ticket,
                peDevice,
                (int)api,
                (int)peDevice.ProfiEnergyData.ProfiEnergySlot,
                subSlotNumber: 1,
                0x80A0,
                string.Empty,
                keepConnection);
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            if (e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.Status.Status == 0)
            {
                // Only the first value of the read response is processed; it is the default value
                // when the response holds none.
                var recordDataRead = e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.PnioReadRes.Values.FirstOrDefault();
                dataProcessor.Process(recordDataRead, peDevice);
                counter = 0;
                NextPhase.Progress(Result.Ok(), peDevice);
            }
            else
            {
                // counter counts retries: the first bad status sets it to 1, and after the fifth
                // retry it is 5, so the sixth bad status in a row fails the phase, six reads in
                // all.
                if (counter < 5)
                {
                    counter++;
                    // The sleep blocks the thread that raised the finished event for 100 ms, then
                    // Progress reads again with a new ticket.
                    Thread.Sleep(100);
                    Progress(Result.Ok(), peDevice);
                }
                else
                {
                    counter = 0;
                    NextPhase.Progress(Result.Fail("Read DR Fail!"), peDevice);
                }
            }
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            NextPhase.Progress(Result.Fail("Read DR Fail!"), peDevice);
        }
    }
}
