/*
 * Reads a PdPortFoDataRealRecord from a device and copies the power budget it reports onto the
 * device port whose interface index matches the record's subslot. FrameCallback marks the read
 * successful and finished whether or not a port was updated. Failures are reported with
 * ReadPdPortFoData as the operation.
 */
namespace Dorroro.Core.CommunicationManager
{
    using System.Timers;

    using Dorroro.Common.Events;
    using Dorroro.Common.CommunicationManager;

    using Velteza.Scanner.Domain;

    using Timer = System.Timers.Timer;
    using Dorroro.Domain;

    internal class DevicePdPortFoDataRealReader : DeviceRecordReader
    {
        public DevicePdPortFoDataRealReader(
            IDevice device,
            int api,
            int slot,
            int subslot,
            int index,
            CommunicationTicket ticket)
        {
            this.Device = device;
            this.Api = api;
            this.Slot = slot;
            this.Subslot = subslot;
            this.Index = index;
            this.Ticket = ticket;
            this.Callback = this.FrameCallback;
        }

        private void FrameCallback(ScannerResponse scannerResponse)
        {
            this.ReadFinished = true;
            var rpc = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc;
            var valueRecord = rpc.PnioCmImplicitRead;
            IDevice profinetDevice = null;
            if (this.Device is IDevice)
            {
                profinetDevice = this.Device as IDevice;
            }

            // A zero record length means the device returned no data, so no port is touched.
            if (valueRecord.ReadResHeader.RecordDataLength != 0)
            {
                var record = valueRecord.PdPortFoDataRealRecord;
                var subslotNumber = valueRecord.ReadResHeader.SubslotNumber;
                if (record != null && profinetDevice != null)
                {
                    foreach (var port in profinetDevice.PortList)
                    {
                        // Ports are matched by offsetting their interface index: a port with
                        // PortIfIndex 1 matches subslot 0x8001.
                        if (subslotNumber == port.PortIfIndex + 0x8000)
                        {
                            var portFoStructure = record.PdPortFoDataRealData;
                            if (portFoStructure.ManufacturerSpecific != null)
                            {
                                // Raw values are divided by ten, so a raw 57 becomes 5.7.
                                port.PowerBudget =
                                    portFoStructure.ManufacturerSpecific.PowerBudget / 10.0;
                            }

                            // This is checked after the manufacturer-specific block, so when both
                            // are present the DiagnosisInfo value is the one kept.
                            if (record.PdPortFoDataRealData.DiagnosisInfo != null)
                            {
                                port.PowerBudget =
                                    portFoStructure.DiagnosisInfo.PowerBudget /
                                    10.0;
                            }
                        }
                    }
                }
            }

            // This is reached on every response, including an empty record or one whose subslot
            // matches no port, so these cases also count as success.
            this.ReadSuccessfuly = true;
            this.IsFinished = true;
        }

        internal override void NotifyCommunicationFailure(FailureType type)
        {
            var args =
                new CommunicationFailureEventArgs
                    {
                        TypeOfFailure = type,
                        OperationType = Operation.ReadPdPortFoData,
                        Ticket = this.Ticket
                    };
            this.OnCommunicationFailure(args);
        }
    }
}
