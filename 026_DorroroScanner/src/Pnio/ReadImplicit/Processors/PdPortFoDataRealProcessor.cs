/*
 * Updates the power budget of a device's ports from PDPortFODataReal implicit-read responses and
 * chains a read for the next fiber-optic port. For each port the expected slot and subslot are
 * derived and compared with the response header. After a match, the next fiber-optic port in
 * ScannerPorts order gets its own read request through Actions, so one response drives the
 * following query.
 */
using System;
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Converters;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    public class PdPortFoDataRealProcessor : CyclicRecordProcessor
    {
        private ScannerDataManager dataManager;

        public PdPortFoDataRealProcessor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            // Accepts only PDPortFODataReal responses that still match a pending cyclic request.
            return packet.Validate(ResponseTypes.PDPortFODataReal) && dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            PnioImplicitReadResponse readResponse = packet.PnioCmImplicitRead();
            PdPortFoDataRealRecord pdPortFoDataRealRecord = readResponse.PdPortFoDataRealRecord;
            int recordSlotNumber = readResponse.ReadResHeader.SlotNumber;
            int recordSubslotNumber = readResponse.ReadResHeader.SubslotNumber;

            IScannerDevice device = cyclicRequest.Parameters.Device;
            ushort requestIndex = cyclicRequest.Parameters.Index;

            bool onePortWasUpdated = false;

            if (pdPortFoDataRealRecord != null)
            {
                foreach (IScannerPort port in device.ScannerPorts)
                {
                    // A port without a stored slot falls back to GetSlotIndex, and without a
                    // stored subslot it uses PortIfIndex + 0x8000, so PortIfIndex 2 gives subslot
                    // 0x8002.
                    ushort portSlotIndex = (ushort)(port.SlotNumber != 0 ? port.SlotNumber : GetSlotIndex(device));
                    ushort portSubslotIndex = (ushort)(port.SubslotNumber != 0 ? (int)port.SubslotNumber : port.PortIfIndex + 0x8000);

                    // This test runs before the match test, so the matched port never triggers
                    // itself; the first fiber-optic port after it does. Resetting the flag limits
                    // the chain to one request per response, and if the matched port is the last
                    // one, no request is sent.
                    if (onePortWasUpdated && ScannerMauTypeConverter.IsMauTypeFiberOptic(port.MauType))
                    {
                        // send read implicit for the fiber optic port only
                        onePortWasUpdated = false;
                        // Reuses the original request's index for the next port's slot and
                        // subslot.
                        RecordParameters parameters = new RecordParameters(device, 0, portSlotIndex, portSubslotIndex, requestIndex, string.Empty, null, 0x8000, false, true, false, string.Empty);
                        Actions.SendReadImplicitRequest(parameters);
                    }

                    if (recordSlotNumber == portSlotIndex && recordSubslotNumber == portSubslotIndex)
                    {
                        onePortWasUpdated = true;
                        PdPortFoDataRealStructure pdPortFoData = pdPortFoDataRealRecord.PdPortFoDataRealData;
                        if (pdPortFoData != null)
                        {
                            if (pdPortFoData.ManufacturerSpecific != null)
                            {
                                // The raw value is divided by ten, so 35 becomes 3.5.
                                port.PowerBudget = pdPortFoData.ManufacturerSpecific.PowerBudget / 10.0;
                            }

                            if (pdPortFoDataRealRecord.PdPortFoDataRealData.DiagnosisInfo != null)
                            {
                                // Assigned after the manufacturer-specific value, so DiagnosisInfo
                                // wins when both are present.
                                port.PowerBudget = pdPortFoData.DiagnosisInfo.PowerBudget / 10.0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The default slot is 1 for DeviceID 0x0312 and 0 otherwise; a configured I&amp;M record
        /// slot overrides either.
        /// </summary>
        private ushort GetSlotIndex(IScannerDevice device)
        {
            ushort slotIndex = (ushort)(device.DeviceID == 0x0312U ? 1 : 0);
            if (device.ScannerImRecordConfiguration != null)
            {
                slotIndex = (ushort)device.ScannerImRecordConfiguration.SlotNumber;
            }
            return slotIndex;
        }
    }
}
