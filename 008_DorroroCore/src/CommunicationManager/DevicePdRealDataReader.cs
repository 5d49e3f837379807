using System.Linq;
using PcapDotNet.Packets.PnioCm;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Reads the PdRealData record of a device. It takes the device name from the interface data
    /// and creates or updates one port per port structure.
    /// </summary>
    internal class DevicePdRealDataReader : DeviceRecordReader
    {
        #region Constructors
        /// <summary>
        /// Constructs a new <pre>DevicePdRealDataReader</pre> instance
        /// </summary>
        /// <param name="device">The scanner device instance asking for record data</param>
        /// <param name="api"> The API of the record data reading</param>
        /// <param name="slot"> The slot of the record data reading</param>
        /// <param name="subslot"> The subslot of the record data reading</param>
        /// <param name="index"> The index of the record data reading</param>
        /// <param name="ticket">A communication ticket used to track and fire all events related to these PdRealData reading</param>
        public DevicePdRealDataReader(IDevice device, int api, int slot, int subslot, int index, CommunicationTicket ticket)
        {
            Device   = device;
            Api      = api;
            Slot     = slot;
            Subslot  = subslot;
            Index    = index;
            Ticket   = ticket;
            Callback = FrameCallback;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The callback method from the wincap when a frame was received and pass the filter validation.
        /// </summary>
        /// <param name="scannerResponse">The response packet</param>
        private void FrameCallback(ScannerResponse scannerResponse)
        {
            ReadFinished = true;
            var pdRealDataRecord = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioCmImplicitRead;
            var iDevice          = (Device as IDevice);
            // With a zero record length, or a device that is not an IDevice, nothing is changed,
            // but the read is still marked finished and successful.
            if (iDevice != null && pdRealDataRecord.ReadResHeader.RecordDataLength != 0)
            {
                var pdRealData = ((PdRealDataRecord)pdRealDataRecord.PdRealDataRecord);
                if (pdRealData != null)
                {
                    foreach (var pdRealDataStructure in pdRealData.PdRealData)
                    {
                        if (pdRealDataStructure.PdInterfaceDataReal != null)
                        {
                            // With several interface structures in one record, the last one sets
                            // the device name.
                            Device.DeviceName = pdRealDataStructure.PdInterfaceDataReal.OwnChassisId;
                        }

                        if (pdRealDataStructure.PdPortDataRealStructure != null)
                        {
                            string portId = pdRealDataStructure.PdPortDataRealStructure.OwnPortID;
                            // Ports are matched by exact, case-sensitive port ID. An unknown ID
                            // produces a new port, which is added only after its data is filled.
                            var port = iDevice.PortList.FirstOrDefault(p => p.PortID == portId);
                            if (port != null)
                            {
                                UpdatePortData(port, pdRealDataStructure.PdPortDataRealStructure);
                            }
                            else
                            {
                                Port newPort = new Port();
                                UpdatePortData(newPort, pdRealDataStructure.PdPortDataRealStructure);
                                iDevice.AddPort(newPort);
                            }
                        }
                    }
                }
            }
            ReadSuccessfuly = true;
            IsFinished      = true;
        }

        #region Private Methods
        /// <summary>
        /// Updates the port data from the given port data from the wirecap
        /// </summary>
        /// <param name="port">The port instance that we want to update its data</param>
        /// <param name="portInfo">The port data to update</param>
        private void UpdatePortData(IPort port, PdPortDataRealStructure portInfo)
        {
            port.OperStatus       = portInfo.LinkState == LinkStateEnum.Up ? PortState.Up : PortState.Down;
            // The chassis ID and station name are copied from the device at this moment. Ports
            // handled before an interface structure that appears later in the same record keep the
            // older device name.
            port.ChassisId        = Device.ChassisId;
            port.NameOfStation    = Device.DeviceName;
            port.PortID           = portInfo.OwnPortID;

            // Index 0 of RemotePoints is never written here; peers go into indices 1 to 4.
            int count = 1;
            // Initialize the device's port to 4 remote point so can update it 
            for (int i = count; i < 5; i++)
            {
                // Indices 1 to 4 are reset on every update, so peers from an earlier read do not
                // survive when fewer peers are reported now.
                port.RemotePoints[i] = new RemotePoint();
            }

            foreach (var peer in portInfo.PdPortPeers)
            {
                // Peers that do not fit are skipped. With RemotePoints.Count of 5, at most four
                // peers are stored, at indices 1 to 4.
                if (count < port.RemotePoints.Count)
                {
                    // Only the first peer also fills the port's own remote MAC, station name and
                    // port ID fields.
                    if (count == 1)
                    {
                        port.RemoteMAC                 = peer.PeerMacAddress.ToString();
                        port.RemoteNameOfStation         = peer.PeerChassisId;
                        port.RemotePortID              = peer.PeerPortId;
                        port.RemChassisIdSubtype       = 4;
                    }

                    port.RemotePoints[count].Update(peer.PeerMacAddress.ToString(), peer.PeerPortId, peer.PeerChassisId, 4);

                    count++;
                }
            }
        }
        #endregion

        /// <summary>
        /// Notify all subscribers that communication of the device's PdRealData failed
        /// </summary>
        /// <param name="type">Failure type</param>
        internal override void NotifyCommunicationFailure(FailureType type)
        {
            // This event carries no device, only the failure type, operation and ticket.
            CommunicationFailureEventArgs failureEventArgs = new CommunicationFailureEventArgs
                                                             {
                                                                 TypeOfFailure = type,
                                                                 OperationType = Operation.PdRealData,
                                                                 Ticket        = Ticket
                                                             };
            OnCommunicationFailure(failureEventArgs);
        }
        #endregion
    }
}
