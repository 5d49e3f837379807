/*
 * Applies a PDRealData implicit-read response to the requesting device. Interface blocks refresh
 * device and interface addressing. Port blocks refresh or create ports with link state,
 * statistics, fiber-optic budget and neighbours. ProcessCyclicRecord walks the blocks in slot and
 * subslot order and collects ports into a per-device list, which the data manager keeps across
 * responses. It then reconciles that list with the device's ports, refreshes matching interfaces,
 * merges devices sharing an interface chassis id, and hands control to connected interfaces, in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    public partial class PdRealDataProcessor : CyclicRecordProcessor
    {
        private readonly ScannerDataManager dataManager;

        public PdRealDataProcessor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            // Accepts only PDRealData responses that still have a matching cyclic request.
            return packet.Validate(ResponseTypes.PDRealData) && dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            var pdRealDataRecord = packet.PdRealDataRecord();
            IScannerDevice device = cyclicRequest.Parameters.Device;
            // Holds the most recent interface block. Port blocks before the first interface block
            // are skipped, and later ones take their chassis id and station name from it.
            PdInterfaceDataRealStructure pdInterfaceDataReal = null;

            if (pdRealDataRecord != null)
            {
                // This is the global port index handed to UpdatePort. It starts at 1 and advances
                // once per port block, so three port blocks become ports 1, 2 and 3.
                int partnerIndex = 1;
                List<IScannerPort> portList = GetPortList(device);

                // The second OrderBy is stable, so blocks end up sorted by slot with subslot as
                // tie-breaker: slot 0/subslot 0x8002 comes before slot 1/subslot 0x8001.
                List<MultipleBlockDataStructure> dataBlocks = pdRealDataRecord.PdRealData.OrderBy(p => p.SubslotNumber).OrderBy(p => p.SlotNumber).ToList();

                foreach (MultipleBlockDataStructure dataReal in dataBlocks)
                {
                    if (dataReal.PdInterfaceDataReal != null)
                    {
                        pdInterfaceDataReal = dataReal.PdInterfaceDataReal;
                        
                        // Device-level fields are taken only from the interface whose IP string
                        // equals the packet's source address.
                        if (packet.SourceIpAddress().Equals(dataReal.PdInterfaceDataReal.IpAddress.ToString()))
                        {
                            UpdateDevice(device, dataReal.PdInterfaceDataReal);
                        }
                    }

                    if (pdInterfaceDataReal != null)
                    {
                        PdPortDataRealStructure pdPortDataReal = dataReal.PdPortDataRealStructure;
                        if (pdPortDataReal != null)
                        {
                            IScannerPort port = UpdatePort(device, dataReal, pdInterfaceDataReal, partnerIndex);
                            // Ports whose id starts with port-255 are still updated but not
                            // collected, and a port already in the persisted list is not added
                            // twice.
                            if (!port.PortID.StartsWith("port-255") && portList.Contains(port) == false)
                            {
                                portList.Add(port);
                            }

                            // Must follow UpdatePort, which clears the remote points that this
                            // call rebuilds.
                            UpdateRemotePoints(port, pdPortDataReal.PdPortPeers);
                            partnerIndex++;
                        }
                    }
                }

                // Ports are reconciled first, then interfaces; MergeDevices compares interface
                // chassis ids across all devices known to the data manager, not just this one.
                UpdateDevicePorts(device, portList);
                UpdateDeviceInterfaces(device, dataBlocks);
                MergeDevices();
                SetControlToInterfaces(device);
            }
        }

        private void UpdateDeviceInterfaces(IScannerDevice device, List<MultipleBlockDataStructure> dataBlocks)
        {
            // Only interfaces whose chassis id already equals a block's MAC string are refreshed;
            // no interface is created here.
            List<IScannerInterface> pnInterfaceList = device.ScannerInterfaces.ToList();

            foreach (MultipleBlockDataStructure data in dataBlocks)
            {
                if (data.PdInterfaceDataReal != null)
                {
                    IScannerInterface currentInterface = pnInterfaceList.FirstOrDefault(p => p.ChassisId == data.PdInterfaceDataReal.MacAddress.ToString());

                    if (currentInterface != null)
                    {
                        UpdateInterface(currentInterface, data.PdInterfaceDataReal);
                    }
                }
            }
        }

        /// <summary>
        /// Each field is written only when it differs from the block's value.
        /// </summary>
        private void UpdateInterface(IScannerInterface currentInterface, PdInterfaceDataRealStructure pdInterfaceDataReal)
        {
            if (currentInterface.ChassisId != pdInterfaceDataReal.MacAddress.ToString())
            {
                currentInterface.ChassisId = pdInterfaceDataReal.MacAddress.ToString();
            }

            if (currentInterface.NameOfStation != pdInterfaceDataReal.OwnChassisId)
            {
                currentInterface.NameOfStation = pdInterfaceDataReal.OwnChassisId;
            }

            if (currentInterface.IpAddress != pdInterfaceDataReal.IpAddress.ToString())
            {
                currentInterface.IpAddress = pdInterfaceDataReal.IpAddress.ToString();
            }

            if (currentInterface.NetworkMask != pdInterfaceDataReal.SubnetMask.ToString())
            {
                currentInterface.NetworkMask = pdInterfaceDataReal.SubnetMask.ToString();
            }

            if (currentInterface.GatewayIp != pdInterfaceDataReal.StandardGateway.ToString())
            {
                currentInterface.GatewayIp = pdInterfaceDataReal.StandardGateway.ToString();
            }
        }

        /// <summary>
        /// Unlike UpdateInterface, this leaves the device's IP address as it is.
        /// </summary>
        private void UpdateDevice(IScannerDevice device, PdInterfaceDataRealStructure pdInterfaceDataReal)
        {
            if (device.ChassisId != pdInterfaceDataReal.MacAddress.ToString())
            {
                device.ChassisId = pdInterfaceDataReal.MacAddress.ToString();
            }

            if (device.NameOfStation != pdInterfaceDataReal.OwnChassisId)
            {
                device.NameOfStation = pdInterfaceDataReal.OwnChassisId;
            }

            if (device.NetworkMask != pdInterfaceDataReal.SubnetMask.ToString())
            {
                device.NetworkMask = pdInterfaceDataReal.SubnetMask.ToString();
            }

            if (device.GatewayIp != pdInterfaceDataReal.StandardGateway.ToString())
            {
                device.GatewayIp = pdInterfaceDataReal.StandardGateway.ToString();
            }
        }

        private void SetControlToInterfaces(IScannerDevice device)
        {
            // Each connected interface is passed to the device in turn.
            foreach (IScannerInterface pnInterface in device.ScannerInterfaces.Where(p => p.IsConnected()))
            {
                device.SetControlToPnInterface(pnInterface);
            }
        }

        private List<IScannerPort> GetPortList(IScannerDevice device)
        {
            List<IScannerPort> portList;

            // Created on first use and stored in PdRealDataDict, so ports collected from earlier
            // responses for the same device stay in the list.
            if (!dataManager.PdRealDataDict.TryGetValue(device, out portList))
            {
                portList = new List<IScannerPort>();
                dataManager.PdRealDataDict[device] = portList;
            }

            return portList;
        }

        private IScannerPort UpdatePort(IScannerDevice device, MultipleBlockDataStructure dataReal, PdInterfaceDataRealStructure pdPortInterfaceDataReal, int portIndex)
        {
            // An existing port with this global index is reused. Otherwise a new one is created
            // with that index but not attached to the device here; that happens later through
            // UpdateDevicePorts.
            IScannerPort port = device.GetPortByGlobalIndex(portIndex);

            if (port == null)
            {
                port = dataManager.DomainFactory.CreatePort();
                port.PortGlobalIndex = portIndex;
            }

            UpdatePortData(dataReal, pdPortInterfaceDataReal, port);
            UpdatePortStatistic(dataReal, port);
            UpdateFOData(dataReal, port);

            // Clears the peers after the data updates so the caller's UpdateRemotePoints starts
            // from an empty list.
            port.ClearRemotePoints();
            return port;
        }

        /// <summary>
        /// The port's own id, its submodule, the interface it belongs to and its link state.
        /// </summary>
        private static void UpdatePortData(MultipleBlockDataStructure dataReal, PdInterfaceDataRealStructure pdPortInterfaceDataReal, IScannerPort port)
        {
            PdPortDataRealStructure pdPortDataReal = dataReal.PdPortDataRealStructure;
            port.PortID = pdPortDataReal.OwnPortID;
            port.SlotNumber = dataReal.SlotNumber;
            port.SubslotNumber = dataReal.SubslotNumber;
            port.ChassisId = pdPortInterfaceDataReal.MacAddress.ToString();
            port.NameOfStation = pdPortInterfaceDataReal.OwnChassisId;
            port.IsGhostPort = false;
            // Link state Up maps to active, Down to inactive, and any other value to Unknown.
            port.ScannerPortState = pdPortDataReal.LinkState == LinkStateEnum.Up ? Velteza.Scanner.Domain.ScannerPortState.PORTSTATE_ACTIVE
                : pdPortDataReal.LinkState == LinkStateEnum.Down ? Velteza.Scanner.Domain.ScannerPortState.PORTSTATE_INACTIVE : Velteza.Scanner.Domain.ScannerPortState.Unknown;
        }

        private void UpdatePortStatistic(MultipleBlockDataStructure dataReal, IScannerPort port)
        {
            PdPortStatisticStructure pdPortStatistic = dataReal.PdPortStatisticStructure;
            // A new statistic object is added on every call; without a statistic block it keeps
            // the factory's default values.
            IScannerPortStatistic portStatistic = dataManager.DomainFactory.CreatePortStatistic();

            if (pdPortStatistic != null)
            {
                portStatistic.InFrames = pdPortStatistic.IfInOctets;
                portStatistic.OutFrames = pdPortStatistic.IfOutOctets;
                portStatistic.InErrorFrames = pdPortStatistic.IfInErrors;
                portStatistic.OutErrorFrames = pdPortStatistic.IfOutErrors;
                portStatistic.InRejectedFrames = pdPortStatistic.IfInDiscards;
                portStatistic.OutRejectedFrames = pdPortStatistic.IfOutDiscards;
            }

            port.AddPortStatistic(portStatistic);
        }

        private static void UpdateFOData(MultipleBlockDataStructure dataReal, IScannerPort port)
        {
            PdPortFoDataRealStructure pdPortFoData = dataReal.PdPortFoDataRealStructure;

            if (pdPortFoData != null)
            {
                if (pdPortFoData.ManufacturerSpecific != null)
                {
                    port.PowerBudget = pdPortFoData.ManufacturerSpecific.PowerBudget / 10.0;
                }

                // As with ManufacturerSpecific, the value is divided by ten, and DiagnosisInfo
                // wins because it is assigned last.
                if (pdPortFoData.DiagnosisInfo != null)
                {
                    port.PowerBudget = pdPortFoData.DiagnosisInfo.PowerBudget / 10.0;
                }
            }
        }

        private void UpdateRemotePoints(IScannerPort port, List<PdPortPeer> pdPortPeers)
        {
            IScannerRemotePoint remotePoint = dataManager.DomainFactory.CreateRemotePoint();
            foreach (var pdPortPeer in pdPortPeers)
            {
                remotePoint = dataManager.DomainFactory.CreateRemotePoint();
                remotePoint.RemoteMAC = pdPortPeer.PeerMacAddress.ToString();
                // With a dotted peer port id the station name is its second segment, so
                // port-001.plc-a gives plc-a; without a dot the peer chassis id is used.
                string[] arr = pdPortPeer.PeerPortId.Split('.');
                remotePoint.RemoteNameOfStation = arr.Length > 1 ? arr[1] : pdPortPeer.PeerChassisId;
                remotePoint.RemotePortID = pdPortPeer.PeerPortId;
                remotePoint.RemChassisIdSubtype = 4;
                port.AddRemotePoint(remotePoint);
            }
            // Called once, after all peers are added.
            port.UpdateRemoteData();
        }

        private void UpdateDevicePorts(IScannerDevice device, List<IScannerPort> portList)
        {
            // Received ports unknown to the device are added as new. Known ghost ports are swapped
            // for the received ones, and known non-ghost ports are left unchanged.
            List<IScannerPort> newPortList = new List<IScannerPort>();
            List<IScannerPort> oldPorts = new List<IScannerPort>();

            foreach (IScannerPort receivedPort in portList)
            {
                IScannerPort currentPort = device.GetPort(receivedPort);
                if (currentPort == null)
                {
                    newPortList.Add(receivedPort);
                    continue;
                }

                if (currentPort.IsGhostPort == true)
                {
                    oldPorts.Add(currentPort);
                    newPortList.Add(receivedPort);
                }
            }

            dataManager.ChangePorts(device, oldPorts, newPortList);
        }

        private void MergeDevices()
        {
            // Working copy: each device removes itself before its turn, and absorbed devices are
            // removed so their own turn is skipped.
            List<IScannerDevice> deviceList = dataManager.Devices.ToList();

            foreach (IScannerDevice device in deviceList.ToList())
            {
                // False means this device was already absorbed by an earlier one.
                if (!deviceList.Remove(device))
                {
                    continue;
                }
                // Other devices sharing at least one interface chassis id with this device.
                foreach (IScannerDevice deviceOld in deviceList.Where(p => p.ScannerInterfaces.Any(s => device.ScannerInterfaces.Any(k => k.ChassisId.Equals(s.ChassisId)))).ToList())
                {
                    foreach (IScannerInterface pnInterface in device.ScannerInterfaces)
                    {
                        IScannerInterface oldInterface = deviceOld.ScannerInterfaces.FirstOrDefault(s => s.ChassisId.Equals(pnInterface.ChassisId));
                        if (oldInterface != null)
                        {
                            // Non-empty addressing from the absorbed device's interface overwrites
                            // the surviving one's, and empty values do not clear it.
                            if (!String.IsNullOrEmpty(oldInterface.IpAddress))
                            {
                                pnInterface.IpAddress = oldInterface.IpAddress;
                            }
                            if (!String.IsNullOrEmpty(oldInterface.NetworkMask))
                            {
                                pnInterface.NetworkMask = oldInterface.NetworkMask;
                            }
                            if (!String.IsNullOrEmpty(oldInterface.GatewayIp))
                            {
                                pnInterface.GatewayIp = oldInterface.GatewayIp;
                            }
                        }
                        // The other device is dropped from both the working list and the data
                        // manager.
                        deviceList.Remove(deviceOld);
                        dataManager.RemoveDevice(deviceOld);
                    }
                }
            }
        }
    }
}
