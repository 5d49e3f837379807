/*
 * Reads the measurement-values response record back from a device and decides whether the
 * measurement loop goes on. A successful read goes to the data processor and is then parsed as
 * GetMeasurementValues. If the device marks the data incomplete, the ids already delivered are
 * struck from the shared write phase's RemainingIds and that write phase runs again. Otherwise the
 * remaining ids are reset and the chain moves to NextPhase with Ok. A non-zero read status is
 * retried up to five times, 100 ms apart, before the phase fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class ReadMeasurementValuesPhase : ReadServiceRequestPhase
    {
        protected readonly IPeDataProcessor DataProcessor;
        /// <summary>
        /// The write phase whose RemainingIds this phase narrows and resets; control returns to it
        /// when more data is pending.
        /// </summary>
        private readonly WriteGetMeasurementValuesPhase getMeasurementPhase;
        protected IDevice Device;
        /// <summary>
        /// Counts retries after a non-zero read status; it is set back to 0 whenever the run ends,
        /// so the next run starts with a full five retries.
        /// </summary>
        private byte counter = 0;
        private readonly bool keepConnection;

        public ReadMeasurementValuesPhase(ICommunicationManager communicationManager, IPeDataProcessor dataProcessor, WriteGetMeasurementValuesPhase getMeasurementPhase)
        :base(communicationManager, dataProcessor)
        {
            DataProcessor = dataProcessor ?? throw new ArgumentNullException("dataProcessor");
            this.getMeasurementPhase = getMeasurementPhase;
            keepConnection = true;
        }

        public override void Process(IDevice dev)
        {
            DorroroLogger.Debug("ReadMeasurementValuesPhase - Process");
            Device = dev;

            // Api of the module in the ProfiEnergy slot, or 0 when no module matches that slot.
            uint api = Device.Modules.FirstOrDefault(m => m.SlotNumber == Device.ProfiEnergyData.ProfiEnergySlot)?.Api ?? 0;
            // Reads record 0x80A0, the same index the write states write their commands to.
            this.CommunicationManager.GetGenericRecord(Ticket, Device, (int)api, Device.ProfiEnergyData.ProfiEnergySlot, 1,
                0x80A0, string.Empty, keepConnection);
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            DorroroLogger.Debug("ReadMeasurementValuesPhase - CommunicationFinished");
            if (e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.Status.Status == 0U)
            {
                var responseData = e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.PnioReadRes.Values.FirstOrDefault();
                // Missing data ends the read with a failure result so the chain moves on.
                if (responseData == null)
                {
                    DorroroLogger.Debug("ReadMeasurementValuesPhase - CommunicationFinished - Data null!");
                    counter = 0;
                    getMeasurementPhase.ResetRemainingIds();
                    NextPhase.Progress(Result.Fail("Read DR Fail!"), Device);
                    return;
                }
                DataProcessor.Process(responseData, Device);
                DorroroLogger.Debug("ReadMeasurementValuesPhase - CommunicationFinished - Data received: " + String.Join(" ", responseData));

                GetMeasurementValues gmv = new GetMeasurementValues(responseData, 0, responseData.Length);
                
                if (gmv.ServiceHeaderResponse.Status.IsDataIncomplete)
                {
                    IEnumerable<ushort> receivedIds = gmv.ServiceDataResponse.MeasurementValues.Select(m => m.MeasurementId);
                    // Example: RemainingIds [1, 2, 3] and a response holding ids 1 and 2 leave [3]
                    // for the next request.
                    getMeasurementPhase.RemainingIds = getMeasurementPhase.RemainingIds.Where(id => !receivedIds.Contains(id)).ToList();
                    getMeasurementPhase.Progress(Result.Ok(), Device);
                }
                else
                {
                    counter = 0;
                    // The run is over, so the next run asks for every id again.
                    getMeasurementPhase.ResetRemainingIds();
                    NextPhase.Progress(Result.Ok(), Device);
                }
            }
            else
            {
                // Counter values 0 to 4 each allow one more retry, so the sixth non-zero status in
                // a row ends the run with a failure.
                if (counter < 5)
                {
                    ++counter;
                    Thread.Sleep(100);
                    Progress(Result.Ok(), Device);
                }
                else
                {
                    counter = 0;
                    getMeasurementPhase.ResetRemainingIds();
                    NextPhase.Progress(Result.Fail("Read DR Fail!"), Device);
                }
            }
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            getMeasurementPhase.ResetRemainingIds();
            NextPhase.Progress(Result.Fail("Read DR Fail!"), Device);
        }
    }
}
