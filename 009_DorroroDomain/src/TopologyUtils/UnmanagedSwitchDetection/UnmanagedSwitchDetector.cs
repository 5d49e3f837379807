/*
 * Rebuilds a topology's connections and inserts unmanaged switch devices where ports are grouped
 * together. InsertSwitches first snapshots the old connections and rebuilds the current ones.
 * GetSwitchPorts then groups ports through their neighbours. For each group, ResolveSwitch wires
 * the ports to a switch: AddSwitchConnection reuses an existing switch, chosen by FindSwitch
 * against the old wiring, or else a new temporary one. UpdateSwitches drops switches with fewer
 * than two connections, and unmatched ghost ports are removed. All fields hold per-call state,
 * reset at the start and end of InsertSwitches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace Dorroro.Domain.TopologyUtils.UnmanagedSwitchDetection
{
    public class UnmanagedSwitchDetector
    {
        /// <summary>
        /// Marks the switches this class creates; devices already carrying this id are treated as
        /// switches from an earlier run.
        /// </summary>
        private const int UnmanagedSwitchId = 2147483646;
        private const int VirtualSwitchId = 514;

        /// <summary>
        /// Switches used or created during this run, seeded with the topology's existing unmanaged
        /// switches.
        /// </summary>
        List<IDevice> createdSwitches;
        /// <summary>
        /// Scratch table for FindSwitch, cleared on each call.
        /// </summary>
        Dictionary<IDevice, int> neighborCount;
        /// <summary>
        /// Snapshot of the connections before they are rebuilt, which FindSwitch uses to match
        /// ports with their former switches.
        /// </summary>
        ConnectionList oldConnections;
        /// <summary>
        /// Ports already assigned a group by SetSwitchGroup, so that each one is processed only
        /// once.
        /// </summary>
        List<IPort> groupedPorts;
        /// <summary>
        /// Set by AddSwitchConnection and read back by ResolveSwitch after each call.
        /// </summary>
        Device usedSwitch;
        Topology topology;

        public void InsertSwitches(Topology topology)
        {
            InitializeFields();

            this.topology = topology;

            // Copied before ClearConnections, so the previous wiring stays available to
            // FindSwitch.
            oldConnections.AddRange(topology.Connections.ToList());

            // DorroroPC goes only into this local list, so its ports are grouped but it is not
            // added to DeviceCollection.
            var topologyDevices = new List<IDevice>(this.topology.DeviceCollection);

            if (this.topology.DorroroPC != null)
            {
                topologyDevices.Add(this.topology.DorroroPC);
            }

            this.topology.ClearConnections();

            this.topology.CreateConnections();

            // Existing switches count as created, so AddSwitchConnection can reuse them by name
            // and UpdateSwitches checks them again.
            createdSwitches = new List<IDevice>(this.topology.DeviceCollection.Where(p => p.DeviceID == UnmanagedSwitchId));

            foreach (var switchPort in this.GetSwitchPorts(topologyDevices))
            {
                var temporarySwitch = CreateTempSwitch(switchPort.Key);

                // Initialized to the new temporary switch, so a group whose ports are all skipped
                // does not carry over the previous group's switch.
                usedSwitch = temporarySwitch;

                var resolveSwitch = true;

                // Only a group of exactly three ports is checked for the
                // DorroroPC-plus-virtual-switch case; when DetectUnrealSwitches returns false, no
                // switch is inserted.
                if (switchPort.Value.Count == 3)
                {
                    resolveSwitch = DetectUnrealSwitches(switchPort.Value);
                }

                if (resolveSwitch)
                {
                    ResolveSwitch(temporarySwitch, switchPort);
                }
            }

            // UpdateSwitches and UpdatePorts both read AddedConnections, so they must run after
            // every group has been resolved and before the connections are appended.
            UpdateSwitches();

            UpdateDorroroPC();

            UpdatePorts();

            this.topology.Connections.AddRange(this.topology.AddedConnections.Connections);

            this.topology.RealConnections.AddRange(this.topology.AddedConnections.Connections);

            InitializeFields();
        }

        private void InitializeFields()
        {
            createdSwitches = new List<IDevice>();
            neighborCount = new Dictionary<IDevice, int>();
            groupedPorts = new List<IPort>();
            oldConnections = new ConnectionList();
            topology = null;
        }

        void ResolveSwitch(Device tempSw, KeyValuePair<int, List<IPort>> switchPort)
        {
            var usedPortCnt = 0;
            var usedSwitches = new List<Device>();

            foreach (var port in switchPort.Value)
            {
                var srcDevice = this.topology.GetDevice(port);

                // Every port in the group is marked, including ports whose device
                // AddSwitchConnection then skips.
                port.IsConnectedToSwitch = true;

                port.NameOfConnectedSwitch = tempSw.NameOfStation;

                // The counter also advances for skipped ports, so the numbering keeps gaps: if the
                // second of three ports is skipped, the third still asks for switch port 3.
                usedPortCnt++;

                AddSwitchConnection(port, srcDevice, tempSw, usedPortCnt);

                if (!usedSwitches.Contains(usedSwitch))
                {
                    usedSwitches.Add(usedSwitch);
                }
            }

            // AddSwitchConnection may have chosen an existing switch instead of tempSw for some
            // ports; the ports of every switch used that ended up without neighbours are removed.
            foreach (var sw in usedSwitches)
            {
                this.RemoveSwitchPorts(sw);

                // A switch reused by several groups is listed only once.
                if (!this.createdSwitches.Contains(sw))
                {
                    this.createdSwitches.Add(sw);
                }
            }
        }

        void AddSwitchConnection(IPort port, IDevice srcDevice, Device tempSw, int usedPortCnt)
        {
            // Devices that are null or flagged Missing get no connection.
            if (srcDevice != null && !srcDevice.RunState.HasFlag(DeviceTopologyState.Missing))
            {
                var portNeighboor = this.FindSwitch(port);
                usedSwitch = (Device)portNeighboor.Key;
                IPort switchPort = null;

                // An existing switch is reused only when FindSwitch gave it a positive score.
                if (usedSwitch != null && portNeighboor.Value > 0)
                {
                    switchPort = this.GetSwitchPort(usedSwitch, usedPortCnt);
                }

                // Fallback: a created switch with the same name as tempSw, which is derived from
                // the group index, for example one from an earlier run.
                if (switchPort == null && createdSwitches.Any(d => d.DeviceName == tempSw.DeviceName))
                {
                    usedSwitch = (Device)createdSwitches.FirstOrDefault(d => d.DeviceName == tempSw.DeviceName);
                    switchPort = this.GetSwitchPort(usedSwitch, usedPortCnt);
                }

                if (switchPort == null)
                {
                    switchPort = this.CreatePort(tempSw, usedPortCnt);
                    usedSwitch = tempSw;
                }

                switchPort.IsSwitchPort = true;

                // Records, in AddedConnections, the link between the device port and the chosen
                // switch port.
                this.topology.AddedConnections.ReplaceConnections(srcDevice, port, usedSwitch, switchPort);
            }
        }

        bool DetectUnrealSwitches(List<IPort> switchPorts)
        {
            var result = true;

            // Applies only when the group contains both a DorroroPC port and a port of a device
            // with VirtualSwitchId.
            if (this.topology.DorroroPC != null &&
                switchPorts.Any(p => this.topology.GetDevice(p).DeviceID == this.topology.DorroroPC.DeviceID) &&
                switchPorts.Any(p => this.topology.GetDevice(p).DeviceID == VirtualSwitchId))
            {
                result = false;

                var topologySwitchPort = switchPorts.FirstOrDefault(p => this.topology.GetDevice(p).DeviceID != VirtualSwitchId && this.topology.GetDevice(p).DeviceID != this.topology.DorroroPC.DeviceID);
                var virtualSwitch = switchPorts.FirstOrDefault(p => this.topology.GetDevice(p).DeviceID == VirtualSwitchId);

                // If the third port also belongs to the PC or a virtual switch, nothing is
                // removed, but the result stays false.
                if (topologySwitchPort != null && virtualSwitch != null)
                {
                    var device = this.topology.GetDevice(topologySwitchPort);
                    this.topology.AddedConnections.RemoveUnrealSwitch(device, topologySwitchPort, virtualSwitch, this.topology.DorroroPC);
                }
            }

            return result;
        }

        Device CreateTempSwitch(int switchGroup)
        {
            // For example, group 10 gives "Unmanaged switch_10" with chassis id ending "0A";
            // groups above 255 give three hex digits.
            return new Device
            {
                DeviceID = UnmanagedSwitchId,
                DeviceName = "Unmanaged switch_" + switchGroup,
                DeviceType = "[unmanaged switch]",
                ChassisId = "ff:ff:ff:ff:ff:" + switchGroup.ToString("X2"),
            };
        }

        Dictionary<int, List<IPort>> GetSwitchPorts(IList<IDevice> devices)
        {
            var switchPorts = new Dictionary<int, List<IPort>>();

            foreach (var device in devices)
            {
                foreach (var port in device.PortList)
                {
                    // Clears the groups left by an earlier run, because 0 means ungrouped in the
                    // collection loop below.
                    port.SwitchGroup = 0;
                }
            }

            // Each multi-port gets its own group number, ordered by station name and then port id,
            // so the numbering does not depend on the order of the source collection.
            var multiPorts = this.topology.AddedConnections.GetMultiPorts()
                                    .OrderBy(p => p.NameOfStation)
                                    .ThenBy(p => p.PortID)
                                    .ToList();


            var switchCnt = 1;
            foreach (var port in multiPorts)
            {
                port.SwitchGroup = switchCnt++;
            }

            // Merges neighbouring ports into shared groups, which can leave gaps in the numbering.
            foreach (var port in multiPorts)
                this.SetSwitchGroup(port);

            foreach (var device in devices.OrderBy(d => d.DeviceName))
            {
                // Duplicated devices contribute no ports to any group.
                if (device.IsDuplicated)
                {
                    continue;
                }

                foreach (var port in device.PortList.OrderBy(p => p.PortID))
                {
                    if (port.SwitchGroup != 0)
                    {
                        if (!switchPorts.ContainsKey(port.SwitchGroup))
                        {
                            switchPorts.Add(port.SwitchGroup, new List<IPort>());
                        }

                        switchPorts[port.SwitchGroup].Add(port);
                    }
                }
            }

            var index = 0;

            // Renumbers the groups with consecutive keys from 1: for example, three surviving
            // groups numbered 2, 5 and 7 get keys 1 to 3.
            return switchPorts.ToDictionary(kv => ++index, kv => kv.Value);
        }

        void UpdateSwitches()
        {
            // Iterates over a copy, because entries are removed from createdSwitches inside the
            // loop.
            foreach (var addedSwitch in this.createdSwitches.ToList())
            {
                var allFail = false;
                var switchConnections = this.topology.AddedConnections.Where(
                    p => p.DeviceB.DeviceName == addedSwitch.DeviceName && p.DeviceB.DeviceID == addedSwitch.DeviceID).ToList();

                // A switch that ends up with fewer than two connections links nothing, so it is
                // dropped from both lists.
                if (switchConnections.Count() < 2)
                {
                    this.createdSwitches.Remove(addedSwitch);

                    allFail = true;

                    if (switchConnections.Count() == 1)
                    {
                        // Finds the connections to the virtual switch and remove it
                        this.topology.AddedConnections.RemoveConnections(switchConnections.First().PortB);
                    }

                    if (this.topology.DeviceCollection.Contains(addedSwitch))
                    {
                        this.topology.DeviceCollection.Remove(addedSwitch);
                    }
                }

                // Surviving switches that are new in this run are added to the topology.
                if (!this.topology.DeviceCollection.Contains(addedSwitch) && !allFail)
                {
                    this.topology.DeviceCollection.Add(addedSwitch);
                }
            }
        }

        void UpdateDorroroPC()
        {
            if (this.topology.DorroroPC != null)
            {
                // Ghost ports on the PC are removed unconditionally, unlike on topology devices.
                foreach (var intf in this.topology.DorroroPC.Interfaces.ToList())
                {
                    foreach (var port in intf.PortList.ToList())
                    {
                        if (port.IsGhostPort)
                        {
                            intf.PortList.Remove(port);
                        }
                    }
                }
            }
        }

        void UpdatePorts()
        {
            foreach (var device in this.topology.DeviceCollection.ToList())
            {
                var toRemovePorts = new List<IPort>();

                foreach (var intf in device.Interfaces.ToList())
                {
                    foreach (var port in intf.PortList.ToList())
                    {
                        if (port.IsGhostPort)
                        {
                            // A ghost port is kept only if some added connection reports a port
                            // with the same station name and description.
                            if (!(from p in this.topology.AddedConnections.ToList()
                                  where (CompareReportedPorts(p.PortA, port) || CompareReportedPorts(p.PortB, port))
                                  select p).Any())
                            {
                                toRemovePorts.Add(port);
                            }
                            else
                            {
                                // A kept ghost port takes the device's name as its station name.
                                port.NameOfStation = device.DeviceName;
                            }
                        }
                    }
                }

                if (toRemovePorts.ToList().Any())
                {
                    // Ports are collected first and removed after the loops, so no list is
                    // modified while it is being enumerated.
                    device.RemovePorts(toRemovePorts);
                }
            }
        }

        bool CompareReportedPorts(IPort portA, IPort portB)
        {
            var result = false;

            // Both the station name and the port description must be equal, compared as ordinal
            // strings.
            if (portA.NameOfStation == portB.NameOfStation && portA.PortDesc == portB.PortDesc)
            {
                result = true;
            }

            return result;
        }

        private void RemoveSwitchPorts(IDevice usedSwitch)
        {
            // Only the switch's first interface is pruned; its ports with no neighbour in
            // AddedConnections are removed.
            var intf = usedSwitch.Interfaces.FirstOrDefault();

            if (intf != null)
            {
                foreach (var port in intf.PortList.ToList())
                {
                    if (!this.topology.AddedConnections.GetNeighbors(port).Any())
                    {
                        intf.PortList.Remove(port);
                    }
                }
            }
        }

        IPort GetSwitchPort(IDevice usedSwitch, int usedPortCnt)
        {
            var currentPortCnt = usedPortCnt;
            // When the switch already has switch connections, numbering continues after the last
            // one and usedPortCnt is ignored.
            var switchConnections = this.topology.AddedConnections.SwitchConnections.Where(p => p.DeviceB == usedSwitch).ToList();
            if (switchConnections.Any())
            {
                // For example, if the last connection uses index 4, the next port looked up is 5.
                currentPortCnt = Convert.ToInt32(switchConnections.Last().PortB.PortIfIndex) + 1;
            }

            var switchPort = usedSwitch.Interfaces.First().PortList.FirstOrDefault(p => p.PortIfIndex == currentPortCnt);

            if (switchPort == null)
            {
                // If no port with that index exists on the first interface, one is created.
                switchPort = this.CreatePort(usedSwitch, currentPortCnt);
            }

            return switchPort;
        }

        IPort CreatePort(IDevice tempSw, int portCnt)
        {
            IPort switchPort = new Port();
            switchPort.ChassisId = tempSw.ChassisId;
            switchPort.NameOfStation = tempSw.DeviceName;
            // For example, portCnt 7 gives PortID and PortDesc "port-007", with both indices set
            // to 7.
            switchPort.PortID = "port-" + portCnt.ToString("D3");
            switchPort.PortDesc = switchPort.PortID;
            switchPort.PortIfIndex = portCnt;
            switchPort.PortGlobalIndex = portCnt;

            tempSw.AddPort(switchPort);

            return switchPort;
        }

        void SetSwitchGroup(IPort port)
        {
            if (!this.groupedPorts.Contains(port))
            {
                // The port is marked before its neighbours are visited, which guarantees a second
                // call on it does nothing.
                this.groupedPorts.Add(port);

                var portNeighboors = this.topology.AddedConnections.GetNeighbors(port);

                var tempSwitchGroup = port.SwitchGroup;

                foreach (var portNeighboor in portNeighboors)
                {
                    // A neighbour already grouped under another number pulls this port and all its
                    // neighbours into that group: if port A has group 1 and neighbour B already
                    // has group 2, A and its neighbours become 2.
                    if (this.groupedPorts.Contains(portNeighboor) && tempSwitchGroup != portNeighboor.SwitchGroup)
                    {
                        tempSwitchGroup = portNeighboor.SwitchGroup;

                        port.SwitchGroup = tempSwitchGroup;

                        foreach (var neighboor in portNeighboors)
                        {
                            neighboor.SwitchGroup = tempSwitchGroup;
                        }

                        continue;
                    }

                    // Other neighbours inherit the current group and are marked as grouped, so
                    // they are not processed again.
                    portNeighboor.SwitchGroup = tempSwitchGroup;

                    this.groupedPorts.Add(portNeighboor);
                }
            }
            
        }

        /// <summary>
        /// Scores each existing unmanaged switch by how well it matches the port's former wiring
        /// and returns the best switch with its score, or a default pair with a null switch when
        /// there are none.
        /// </summary>
        KeyValuePair<IDevice, int> FindSwitch(IPort port)
        {
            var switches = this.topology.DeviceCollection.Where(d => d.DeviceID == UnmanagedSwitchId);
           
            var portNeighboors = this.topology.AddedConnections.GetMultiPortNeighbors(port);

            neighborCount.Clear();

            foreach (var @switch in switches)
            {
                neighborCount[@switch] = 0;

                foreach (var portNeighboor in portNeighboors)
                {
                    foreach (var switchPort in @switch.PortList)
                    {
                        var switchPortNeighboors = this.oldConnections.GetNeighbors(switchPort);
                        foreach (var switchPortNeighboor in switchPortNeighboors)
                        {
                            if (portNeighboor == switchPortNeighboor)
                            {
                                // One point for each multi-port neighbour of the port that was, in
                                // the old connections, a neighbour of this switch's ports.
                                neighborCount[@switch]++;
                            }
                        }
                    }
                }
            }

            // One extra point if the port's first old neighbour is a port on the switch's first
            // interface; for example, two matching neighbours plus the port's own old link score
            // 3.
            if (this.oldConnections.GetNeighbors(port).Any())
            {
                var oldPortNeighboor = this.oldConnections.GetNeighbors(port).First();

                foreach (var @switch in neighborCount.Keys.ToList())
                {
                    if (@switch.Interfaces.First().PortList.Contains(oldPortNeighboor))
                    {
                        neighborCount[@switch]++;
                    }
                }
            }

            var matchingDevice = neighborCount.OrderByDescending(p => p.Value).FirstOrDefault();

            return matchingDevice;
        }
    }
}
