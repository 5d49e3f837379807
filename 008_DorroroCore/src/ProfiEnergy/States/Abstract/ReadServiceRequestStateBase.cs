/*
 * Base for states that read the ProfiEnergy response record after a write. Entering the state
 * takes a fresh ticket, picks the api of the module in the ProfiEnergy slot, and requests record
 * 0x80A0. A zero read status passes the first response value to the data processor and lets the
 * subclass choose the next state. A non-zero status re-enters the state up to five times, 100 ms
 * apart, before ending in EndState.
 */
using System.Linq;
using System.Threading;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Core.ProfiEnergy.States.Concrete;

namespace Dorroro.Core.ProfiEnergy.States.Abstract
{
    internal abstract class ReadServiceRequestStateBase : PeStateBase
    {
        protected readonly IPeDataProcessor DataProcessor;
        private readonly bool keepConnection;
        /// <summary>
        /// Retry count for non-zero read statuses; cleared after a successful read.
        /// </summary>
        private byte counter = 0;

        protected ReadServiceRequestStateBase(ICommunicationManager communicationManager, IPeDataProcessor dataProcessor)
            : base(communicationManager)
        {
            DataProcessor = dataProcessor ?? throw new System.ArgumentNullException("dataProcessor");
            keepConnection = true;
        }

        public override void EnterState(Domain.PeContext peContext)
        {
            this.Context = peContext;
            PrepareCommunicationManager();
            uint api = this.Context.Device.Modules.FirstOrDefault(m => m.SlotNumber == this.Context.Device.ProfiEnergyData.ProfiEnergySlot)?.Api ?? 0;
            CommunicationManager.GetGenericRecord(Ticket, this.Context.Device, (int)api, this.Context.Device.ProfiEnergyData.ProfiEnergySlot, 1, 0x80A0, string.Empty, keepConnection);
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            if (e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.Status.Status == 0U)
            {
                var responseData = e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.PnioReadRes.Values.FirstOrDefault();
                DataProcessor.Process(responseData, Context.Device);
                counter = 0;
                this.TransitionToNextState();
            }
            else
            {
                // Counter values 0 to 4 allow a retry, so the sixth failed status in a row ends
                // the read.
                if (counter < 5)
                {
                    ++counter;
                    Thread.Sleep(100);
                    // A cancel during the pause must not start a new request.
                    if (!IsCancelled)
                    {
                        // Re-entering creates a new ticket and registers the handlers again, which
                        // the base removed before this call.
                        EnterState(Context);
                    }
                }
                else
                {
                    DorroroLogger.Debug("Read DR Fail!");
                    this.TransitionToState<EndState>();
                }
            }
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Read DR Fail!");
            this.TransitionToState<EndState>();
        }

        protected abstract void TransitionToNextState();
    }
}
