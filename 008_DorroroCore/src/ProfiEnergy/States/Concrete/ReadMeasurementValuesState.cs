/*
 * Reads a measurement-values response and feeds it to GetMeasurementValuesDataProcessor. It then
 * either finishes or loops back to WriteGetMeasurementValuesState until the device reports the
 * data as complete. Before each loop, measurement IDs already received are removed from the
 * context's remaining list, so the write state runs again with fewer IDs. A read with a non-zero
 * status is retried in place a bounded number of times, tracked by the counter field, and a
 * missing payload ends the sequence at once.
 */
using System;
using System.Linq;
using System.Threading;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadMeasurementValuesState : ReadServiceRequestStateBase
    {
        /// <summary>
        /// Counts in-place retries after a non-zero read status. It is reset on every path to
        /// EndState, but kept when looping back to fetch more data.
        /// </summary>
        private byte counter = 0;
        public ReadMeasurementValuesState(ICommunicationManager communicationManager, GetMeasurementValuesDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            DorroroLogger.Debug("ReadMeasurementValuesState - CommunicationFinished");
            if (e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.Status.Status == 0)
            {
                var data = e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.PnioReadRes.Values.FirstOrDefault();
                if (data == null)
                {
                    DorroroLogger.Debug("ReadMeasurementValuesState - CommunicationFinished - Data null!");
                    counter = 0;
                    this.TransitionToState<EndState>();
                    return;
                }
                DataProcessor.Process(data, Context.Device);

                DorroroLogger.Debug("ReadMeasurementValuesState - CommunicationFinished - Data received: "+ string.Join(" ", data));

                var getMeasurementValues = new GetMeasurementValues(data, 0, data.Length);
                if (getMeasurementValues.ServiceHeaderResponse.Status.IsDataIncomplete)
                {
                    // Example: remaining IDs 1, 2 and 3 with a response holding values for 1 and 2
                    // leave only ID 3 for the next request.
                    var receivedIds = getMeasurementValues.ServiceDataResponse.MeasurementValues.Select(m => m.MeasurementId);
                    Context.RemainingMeasurementIds =
                        Context.RemainingMeasurementIds.Where(id => !receivedIds.Contains(id)).ToList();
                    TransitionToPreviousState();
                }
                else
                {
                    counter = 0;
                    TransitionToNextState();
                }
            }
            else
            {
                // Retries five times, 100 ms apart: counter values 0 to 4 each re-enter the state,
                // and a sixth failed read, with the counter at 5, ends the sequence.
                if (counter < 5)
                {
                    counter += 1;
                    Thread.Sleep(100);
                    EnterState(Context);
                }
                else
                {
                    counter = 0;
                    this.TransitionToState<EndState>();
                }
            }
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<EndState>();
        }

        void TransitionToPreviousState()
        {
            this.TransitionToState<WriteGetMeasurementValuesState>();
        }
    }
}
