/*
 * Rebuilds a topology's connections so that ports listed by AddedConnections.GetMultiPorts are
 * joined through inserted unmanaged switch devices instead of being linked to each other directly.
 * InsertSwitches first copies the current connections and then regenerates them. GetSwitchPorts
 * and SetSwitchGroup then merge linked ports into numbered groups, and each group gets a temporary
 * switch. ResolveSwitch and AddSwitchConnection give every port in a group a switch port, reusing
 * an existing switch when FindSwitch scores it against the old connections. Afterwards, switches
 * with fewer than two links and unused ghost ports are dropped. Every helper works on the instance
 * fields, which are valid only inside a locked InsertSwitches call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.UnmanagedSwitchDetection
{
    /// <summary>
    /// Keeps working state in fields between helper calls, so one instance handles one topology at
    /// a time and every pass goes through InsertSwitches.
    /// </summary>
    public class UnmanagedSwitchDetector
    {
        /// <summary>
        /// Switch devices with DeviceID 2147483646. It is seeded from the regenerated topology,
        /// grown by ResolveSwitch and pruned by UpdateSwitches, which adds the survivors to
        /// DeviceCollection.
        /// </summary>
        private List<IDevice> createdSwitches;
        /// <summary>
        /// Scratch scores for FindSwitch, cleared at the start of each call.
        /// </summary>
        private Dictionary<IDevice, int> neighborCount;
        /// <summary>
        /// Connections as they were before ClearConnections; FindSwitch compares against them to
        /// recognise a switch that already served the same neighbours.
        /// </summary>
        private ConnectionList oldConnections;
        /// <summary>
        /// Ports already visited by SetSwitchGroup, so each port is expanded at most once per pass.
        /// </summary>
        private List<IPort> groupedPorts;
        /// <summary>
        /// The switch that AddSwitchConnection last connected a port to; ResolveSwitch reads it
        /// right after each call.
        /// </summary>
        private IDevice usedSwitch;
        private Topology topology;
        private const int SimaticPcId = 514;
        /// <summary>
        /// Serialises InsertSwitches on this instance, because every helper reads and overwrites
        /// the shared fields above.
        /// </summary>
        private object insertSwitchesLock = new object();

        public void InsertSwitches(Topology topology)
        {
            lock (insertSwitchesLock)
            {
                // Runs before topology is assigned, because InitializeFields also sets topology to
                // null.
                InitializeFields();
                this.topology = topology;
                // Must happen before ClearConnections below; otherwise FindSwitch would have no
                // earlier connections to compare against.
                oldConnections.AddRange(topology.Connections.ToList());
                // The PC is added so that its ports are also reset and grouped in GetSwitchPorts.
                var allDevices = new List<IDevice>(this.topology.DeviceCollection);
                if (this.topology.DorroroPC != null)
                {
                    allDevices.Add(this.topology.DorroroPC);
                }
                this.topology.ClearConnections();
                this.topology.CreateConnections();
                // Picks up switch devices that CreateConnections left in DeviceCollection, so
                // AddSwitchConnection can reuse them by name.
                createdSwitches = new List<IDevice>(this.topology.DeviceCollection.Where(p => p.DeviceID == 2147483646));
                var switchGroups = GetSwitchPorts(allDevices);
                foreach (var switchPort in switchGroups)
                {
                    var tempSw = CreateTempSwitch(switchPort.Key);
                    // Preset to the temporary switch, so usedSwitch still has a value if
                    // AddSwitchConnection skips the first port because its device is null or
                    // missing.
                    usedSwitch = tempSw;
                    var isSwitchReal = true;
                    // Only groups of exactly three ports are checked. A false result skips the
                    // group, so no switch is inserted for it.
                    if (switchPort.Value.Count == 3)
                    {
                        isSwitchReal = DetectUnrealSwitches(switchPort.Value);
                    }
                    if (isSwitchReal)
                    {
                        ResolveSwitch(tempSw, switchPort);
                    }
                }
                // Pruning switches must come before the port cleanup, because UpdatePorts keeps a
                // ghost port only if an added connection still refers to it.
                UpdateSwitches();
                UpdateDorroroPC();
                UpdatePorts();
                // The same added connections are appended to both Connections and RealConnections.
                this.topology.Connections.AddRange(this.topology.AddedConnections.Connections);
                this.topology.RealConnections.AddRange(this.topology.AddedConnections.Connections);
                // Clears the fields again so the instance holds no reference to the topology after
                // the call.
                InitializeFields();
            }
        }


        private void InitializeFields()
        {
            createdSwitches = new List<IDevice>();
            neighborCount = new Dictionary<IDevice, int>();
            groupedPorts = new List<IPort>();
            oldConnections = new ConnectionList();
            topology = null;
        }
        /// <summary>
        /// Connects each port of one group to a switch, using the port's 1-based position in the
        /// group as the preferred switch port index. It then trims unconnected ports from every
        /// switch actually used and records those switches.
        /// </summary>
        private void ResolveSwitch(IDevice tempSw, KeyValuePair<int, List<IPort>> switchPort)
        {
            var usedPortCnt = 0;
            var usedSwitches = new List<IDevice>();
            foreach (var port in switchPort.Value)
            {
                var connectedDevice = topology.GetDevice(port);
                port.IsConnectedToSwitch = true;
                // Records the temporary switch's name even when AddSwitchConnection picks another
                // switch for this port.
                port.NameOfConnectedSwitch = tempSw.NameOfStation;
                // Incremented before use, so the first port in the group asks for index 1.
                usedPortCnt++;
                AddSwitchConnection(port, connectedDevice, tempSw, usedPortCnt);
                if (!usedSwitches.Contains(usedSwitch))
                {
                    usedSwitches.Add(usedSwitch);
                }
            }
            foreach (var sw in usedSwitches)
            {
                RemoveSwitchPorts(sw);
                if (!createdSwitches.Contains(sw))
                {
                    createdSwitches.Add(sw);
                }
            }
        }
        /// <summary>
        /// Chooses a switch port in three steps: first the best-scoring existing switch from
        /// FindSwitch, if its score is above 0; then a created switch with the same name as tempSw;
        /// finally a new port on tempSw. It then replaces the port's connection with one to that
        /// switch port. It does nothing for a null device or one whose RunState has the Missing
        /// flag.
        /// </summary>
        private void AddSwitchConnection(IPort port, IDevice srcDevice, IDevice tempSw, int usedPortCnt)
        {
            if (srcDevice != null && !srcDevice.RunState.HasFlag(DeviceTopologyState.Missing))
            {
                var switchOutput = FindSwitch(port);
                usedSwitch = switchOutput.Key;
                IPort switchPort = null;
                if (usedSwitch != null && switchOutput.Value > 0)
                {
                    // Returns a port on an existing switch, continuing after that switch's last
                    // recorded connection.
                    switchPort = GetSwitchPort(usedSwitch, usedPortCnt);
                }
                if (switchPort == null && createdSwitches.Any(d => d.NameOfStation == tempSw.NameOfStation))
                {
                    usedSwitch = createdSwitches.FirstOrDefault(d => d.NameOfStation == tempSw.NameOfStation);
                    switchPort = GetSwitchPort(usedSwitch, usedPortCnt);
                }
                if (switchPort == null)
                {
                    switchPort = CreatePort(tempSw, usedPortCnt);
                    usedSwitch = tempSw;
                }
                // Marks the chosen port as a switch port whichever of the three steps supplied it.
                switchPort.IsSwitchPort = true;
                topology.AddedConnections.ReplaceConnections(srcDevice, port, usedSwitch, switchPort);
            }
        }
        /// <summary>
        /// Returns false when the group holds both the DorroroPC's DeviceID and DeviceID 514. For a
        /// group {DorroroPC, 514, X}, it asks RemoveUnrealSwitch to handle X's port and the 514
        /// port. It returns false even when no third port is found and nothing is removed.
        /// </summary>
        private bool DetectUnrealSwitches(List<IPort> switchPorts)
        {
            var isValid = true;
            if (topology.DorroroPC != null &&
                switchPorts.Any(p => topology.GetDevice(p).DeviceID == topology.DorroroPC.DeviceID) &&
                switchPorts.Any(p => topology.GetDevice(p).DeviceID == SimaticPcId))
            {
                isValid = false;
                var switchPort = switchPorts.FirstOrDefault(p => topology.GetDevice(p).DeviceID != SimaticPcId && topology.GetDevice(p).DeviceID != topology.DorroroPC.DeviceID);
                var pcPort = switchPorts.FirstOrDefault(p => topology.GetDevice(p).DeviceID == SimaticPcId);
                if (switchPort != null && pcPort != null)
                {
                    var switchDev = topology.GetDevice(switchPort);
                    topology.AddedConnections.RemoveUnrealSwitch(switchDev, switchPort, pcPort, topology.DorroroPC);
                }
            }
            return isValid;
        }
        /// <summary>
        /// The device is not added to DeviceCollection here; UpdateSwitches adds it only if it ends
        /// up with at least two connections. For example, group 10 gives the name "Unmanaged
        /// switch_10" and ChassisId "ff:ff:ff:ff:ff:0A".
        /// </summary>
        private IDevice CreateTempSwitch(int switchGroup)
        {
            var switchDevice = new Device
            {
                DeviceID = 2147483646,
                NameOfStation = $"Unmanaged switch_{switchGroup}",
                DeviceType = "[unmanaged switch]",
                ChassisId = $"ff:ff:ff:ff:ff:{switchGroup.ToString("X2")}"
            };
            return switchDevice;
        }
        /// <summary>
        /// Resets SwitchGroup on every given port and numbers the multi-ports 1, 2, 3 and so on.
        /// SetSwitchGroup then merges linked ports into shared numbers. Ports are collected per
        /// group in station-name order and then PortID order, and ports of duplicated devices are
        /// skipped. Finally the surviving groups are renumbered 1..n in dictionary enumeration
        /// order. For example, groups 3 and 7 become keys 1 and 2, while the ports keep SwitchGroup
        /// values 3 and 7.
        /// </summary>
        private Dictionary<int, List<IPort>> GetSwitchPorts(IList<IDevice> devices)
        {
            var result = new Dictionary<int, List<IPort>>();
            foreach (var device in devices)
            {
                foreach (var port in device.PortList)
                {
                    port.SwitchGroup = 0;
                }
            }
            // Sorting by station name and then PortID makes the initial numbering independent of
            // the order in which the connections were listed.
            var ports = topology.AddedConnections.GetMultiPorts().OrderBy(p => p.NameOfStation).ThenBy(p => p.PortID).ToList();
            var startGroup = 1;
            foreach (var port in ports)
            {
                port.SwitchGroup = startGroup++;
            }
            foreach (var port in ports)
            {
                SetSwitchGroup(port);
            }
            foreach (var device in devices.OrderBy(d => d.NameOfStation))
            {
                if (!device.IsDuplicated)
                {
                    foreach (var port in device.PortList.OrderBy(p => p.PortID))
                    {
                        if (port.SwitchGroup != 0)
                        {
                            if (!result.ContainsKey(port.SwitchGroup))
                            {
                                result.Add(port.SwitchGroup, new List<IPort>());
                            }
                            result[port.SwitchGroup].Add(port);
                        }
                    }
                }
            }
            var index = 0;
            // The renumbered keys are the numbers later used in switch names and chassis IDs.
            var safeResult = result.ToDictionary(kv => ++index, kv => kv.Value);
            return safeResult;
        }

        /// <summary>
        /// For each created switch, counts the added connections whose DeviceB matches its name and
        /// DeviceID. Fewer than two means the switch is dropped from createdSwitches and
        /// DeviceCollection, and a single remaining connection is removed too. Otherwise the switch
        /// is added to DeviceCollection if it is absent. The loop runs over a copy because it
        /// removes items from createdSwitches.
        /// </summary>
        private void UpdateSwitches()
        {
            foreach (var addedSwitch in createdSwitches.ToList())
            {
                var insert = false;
                var allConnections = topology.AddedConnections.ToList().Where(p => p.DeviceB.NameOfStation == addedSwitch.NameOfStation
                        && p.DeviceB.DeviceID == addedSwitch.DeviceID).ToList();
                if (allConnections.Count < 2)
                {
                    createdSwitches.Remove(addedSwitch);
                    insert = true;
                    if (allConnections.Count == 1)
                    {
                        topology.AddedConnections.RemoveConnections(allConnections.First().PortB);
                    }
                    if (topology.DeviceCollection.Contains(addedSwitch))
                    {
                        topology.DeviceCollection.Remove(addedSwitch);
                    }
                }
                if (!topology.DeviceCollection.Contains(addedSwitch) && !insert)
                {
                    topology.DeviceCollection.Add(addedSwitch);
                }
            }
        }
        /// <summary>
        /// Removes every ghost port from the PC's interfaces, whether connected or not, unlike
        /// UpdatePorts. The copies made by ToList allow removal while looping.
        /// </summary>
        private void UpdateDorroroPC()
        {
            if (topology.DorroroPC != null)
            {
                foreach (var inter in topology.DorroroPC.Interfaces.ToList())
                {
                    foreach (var port in inter.PortList.ToList())
                    {
                        if (port.IsGhostPort)
                        {
                            inter.PortList.Remove(port);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For each device in DeviceCollection, keeps a ghost port only if some added connection
        /// refers to it, comparing by station name and PortDesc, and then gives it the device's
        /// station name. Unreferenced ghost ports are collected and removed in one RemovePorts call
        /// after the scan.
        /// </summary>
        private void UpdatePorts()
        {
            foreach (var device in topology.DeviceCollection.ToList())
            {
                var removePorts = new List<IPort>();
                foreach (var inter in device.Interfaces.ToList())
                {
                    foreach (var port in inter.PortList.ToList())
                    {
                        if (port.IsGhostPort)
                        {
                            if (!topology.AddedConnections.Any(p => CompareReportedPorts(p.PortA, port) ||
                                    CompareReportedPorts(p.PortB, port)))
                            {
                                removePorts.Add(port);
                            }
                            else
                            {
                                port.NameOfStation = device.NameOfStation;
                            }
                        }
                    }
                }
                if (removePorts.Any())
                {
                    device.RemovePorts(removePorts);
                }
            }
        }
        /// <summary>
        /// Matches ports by NameOfStation and PortDesc rather than by reference, so separately
        /// created port objects for the same reported port are treated as equal.
        /// </summary>
        private bool CompareReportedPorts(IPort portA, IPort portB)
        {
            var result = false;
            if (portA.NameOfStation == portB.NameOfStation && portA.PortDesc == portB.PortDesc)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Looks only at the switch's first interface and removes each port that has no neighbour
        /// in AddedConnections.
        /// </summary>
        private void RemoveSwitchPorts(IDevice usedSwitch)
        {
            var swInter = usedSwitch.Interfaces.FirstOrDefault();
            if (swInter != null)
            {
                var ports = swInter.PortList.ToList();
                foreach (var port in ports)
                {
                    if (!topology.AddedConnections.GetNeighbors(port).Any())
                    {
                        swInter.PortList.Remove(port);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the index after the last switch connection recorded for this switch, or usedPortCnt
        /// if there is none. If the last connection used PortIfIndex 4, it looks up index 5 and
        /// creates "port-005" when that port is absent. The switch must have at least one
        /// interface, since First throws on an empty sequence.
        /// </summary>
        private IPort GetSwitchPort(IDevice usedSwitch, int usedPortCnt)
        {
            var currentPortCnt = usedPortCnt;
            var switchConn = topology.AddedConnections.SwitchConnections.LastOrDefault(p => p.DeviceB == usedSwitch);
            if (switchConn != null)
            {
                currentPortCnt = System.Convert.ToInt32(switchConn.PortB.PortIfIndex) + 1;
            }
            var newPort = usedSwitch.Interfaces.First().PortList.FirstOrDefault(p => p.PortIfIndex == currentPortCnt);
            if (newPort == null)
            {
                newPort = CreatePort(usedSwitch, currentPortCnt);
            }
            return newPort;
        }
        /// <summary>
        /// For portCnt 7, gives PortID and PortDesc "port-007" and sets both indexes to 7. D3 pads
        /// to at least three digits, so 1000 gives "port-1000".
        /// </summary>
        private IPort CreatePort(IDevice tempSw, int portCnt)
        {
            IPort port = new Port();
            port.ChassisId = tempSw.ChassisId;
            port.NameOfStation = tempSw.NameOfStation;
            port.PortID = "port-" + portCnt.ToString("D3");
            port.PortDesc = port.PortID;
            port.PortIfIndex = portCnt;
            port.PortGlobalIndex = portCnt;
            tempSw.AddPort(port);
            return port;
        }
        /// <summary>
        /// Visits the port once. Each neighbour not yet visited takes the port's current group and
        /// is marked visited. When a neighbour already visited has a different group, the port and
        /// all its neighbours take that neighbour's number, whatever its value. For example, with
        /// A=1 linked to B=2 and A visited first, B becomes 1, so visiting B later changes nothing.
        /// </summary>
        private void SetSwitchGroup(IPort port)
        {
            if (!groupedPorts.Contains(port))
            {
                groupedPorts.Add(port);
                var neighbors = topology.AddedConnections.GetNeighbors(port);
                var minGroupNr = port.SwitchGroup;
                foreach (var neighbor in neighbors)
                {
                    if (groupedPorts.Contains(neighbor) && minGroupNr != neighbor.SwitchGroup)
                    {
                        minGroupNr = neighbor.SwitchGroup;
                        port.SwitchGroup = minGroupNr;
                        foreach (var neigh in neighbors)
                        {
                            neigh.SwitchGroup = minGroupNr;
                        }
                        continue;
                    }
                    neighbor.SwitchGroup = minGroupNr;
                    groupedPorts.Add(neighbor);
                }
            }
        }

        /// <summary>
        /// Scores every switch in DeviceCollection with DeviceID 2147483646. A switch earns one
        /// point each time one of the port's multi-port neighbours was an old neighbour of one of
        /// its ports. It earns one more point if the port's first old neighbour is on the switch's
        /// first interface. The highest score wins, and OrderByDescending keeps the first switch on
        /// a tie. With no switches, the result is the default pair (null, 0), which
        /// AddSwitchConnection ignores.
        /// </summary>
        private KeyValuePair<IDevice, int> FindSwitch(IPort port)
        {
            var switches = topology.DeviceCollection.Where(d => d.DeviceID == 2147483646);
            var oldNeighbors = topology.AddedConnections.GetMultiPortNeighbors(port);
            neighborCount.Clear();
            foreach (var device in switches)
            {
                neighborCount[device] = 0;
                foreach (var oldneighbor in oldNeighbors)
                {
                    foreach (var switchPort in device.PortList)
                    {
                        var neighbors = oldConnections.GetNeighbors(switchPort);
                        foreach (var neighbor in neighbors)
                        {
                            if (neighbor == oldneighbor)
                            {
                                neighborCount[device]++;
                            }
                        }
                    }
                }
            }
            if (oldConnections.GetNeighbors(port).Any())
            {
                var neighbor = oldConnections.GetNeighbors(port).First();
                foreach (var device in neighborCount.Keys.ToList())
                {
                    if (device.Interfaces.First().PortList.Contains(neighbor))
                    {
                        neighborCount[device]++;
                    }
                }
            }
            var result = neighborCount.OrderByDescending(p => p.Value).FirstOrDefault();
            return result;
        }
    }
}
