/*
 * Walks LLDP and interface MIB tables on each scanned device with SNMPv1 GetNext requests, which
 * it builds as raw Ethernet/IPv4/UDP packets and queues for sending, then turns the replies into
 * local and remote port data on the device model. ReadTopology picks the eligible devices and
 * starts the walk on the first one. Each captured reply passed to ProcessSnmpResponse is matched
 * to a pending request by request id, parsed through ProcessDeviceData into the current
 * LldpLocalSystemData and LldpRemoteSystemData, and answered with the next GetNext. When a reply
 * leaves the current OID column, the walk moves to the next prefix in the phase's list, and when a
 * device's list runs out it moves to the next device. After the last device, or when the timer
 * elapses, UpdateTopology copies the collected data onto the devices and
 * NotifyCommunicationFinished signals the end.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Interfaces;
using Dorroro.Scanner.Snmp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Timers;

namespace Dorroro.Scanner
{
    /// <summary>
    /// Owns a timer, so callers should dispose it to release that timer; all walk state is kept in
    /// instance fields shared by the request, reply and update methods.
    /// </summary>
    public class SnmpTedProcessor : ProcessorBase, ISnmpProcessor, IDisposable
    {
        #region Constants
        private const int MaxPortIndex = 128;
        #endregion

        #region Fields
        /// <summary>
        /// Requests sent but not yet answered. A reply is accepted only when its request id matches
        /// one here, and the matched entry is removed before the next request goes out.
        /// </summary>
        private readonly List<GetNextRequestMessage> getNextSnmpRequests;
        /// <summary>
        /// Maps the device being walked to the OID prefix (table column) currently being read. It
        /// holds at most one entry, because a new device is started only after the previous one is
        /// removed; an empty map after a removal is what triggers moving to the next device.
        /// </summary>
        private readonly Dictionary<IDevice, string> oidDevicePrefixes;
        /// <summary>
        /// Supplies the request id of each outgoing message; replies are matched back by this id.
        /// </summary>
        private readonly NumberGenerator requestCounter;
        /// <summary>
        /// Acts as the walk's timeout: when it elapses, SnmpTimer_Elapsed ends the run.
        /// </summary>
        private readonly ScannerTimer snmpTimer;
        /// <summary>
        /// Chassis id subtype last read for the local system. ProcessLocChassisId uses it to choose
        /// how to format the chassis id, so the subtype column must be walked before the chassis id
        /// column, as it is in oidTopologyList.
        /// </summary>
        private int currentChassisIdSubtype;
        /// <summary>
        /// Points at the local half of the newest entry in lldpDevices; the local handlers write
        /// into it, and CreateNewDevice replaces it before each device is walked.
        /// </summary>
        private LldpLocalSystemData localSystemData;
        /// <summary>
        /// Remote half of the same newest entry, filled by the remote handlers.
        /// </summary>
        private LldpRemoteSystemData remoteSystemData;
        /// <summary>
        /// One LLDP record per walked device, in walk order; UpdateTopology searches it by chassis
        /// id.
        /// </summary>
        private readonly List<LldpDeviceSystemData> lldpDevices;
        /// <summary>
        /// Devices still to walk. Devices leave it when they finish or when they share a management
        /// address with a finished one, and an empty list ends the walk.
        /// </summary>
        private List<IDevice> availableDevices;
        /// <summary>
        /// Maps each walked prefix to the column it stands for, so ProcessDeviceData can pick a
        /// handler from the prefix being walked rather than from the full OID in the reply.
        /// </summary>
        private readonly Dictionary<string, SnmpOid> oidTable = new Dictionary<string, SnmpOid>
        {
            { ".1.0.8802.1.1.2.1.3.1", SnmpOid.LldpLocChassisIdSubtype },
            { ".1.0.8802.1.1.2.1.3.2", SnmpOid.LldpLocChassisId },
            { ".1.0.8802.1.1.2.1.3.7.1.1", SnmpOid.LldpLocPortNum},
            { ".1.0.8802.1.1.2.1.3.7.1.2", SnmpOid.LldpLocPortIdSubtype},
            { ".1.0.8802.1.1.2.1.3.7.1.3", SnmpOid.LldpPortId},
            { ".1.0.8802.1.1.2.1.3.8.1.1", SnmpOid.LldpLocManAddrSubtype},
            { ".1.0.8802.1.1.2.1.3.8.1.2", SnmpOid.LldpLocManAddr},
            { ".1.0.8802.1.1.2.1.1.7.1.1", SnmpOid.LldpConfigManAddrPortsTxEnable},
            { ".1.0.8802.1.1.2.1.3.7.1.4", SnmpOid.LldpPortDesc},
            { ".1.0.8802.1.1.2.1.5.3791.1.2.1.1.6", SnmpOid.LldpLocPortNos},
            { ".1.0.8802.1.1.2.1.4.1.1.2", SnmpOid.LldpRemLocalPortNum},
            { ".1.0.8802.1.1.2.1.4.1.1.4", SnmpOid.LldpRemChassisIdSubtype},
            { ".1.0.8802.1.1.2.1.4.1.1.5", SnmpOid.LldpRemChassisId},
            { ".1.0.8802.1.1.2.1.4.1.1.6", SnmpOid.LldpRemPortIdSubtype},
            { ".1.0.8802.1.1.2.1.4.1.1.7", SnmpOid.LldpRemPortId},
            { ".1.0.8802.1.1.2.1.4.2.1.1", SnmpOid.LldpRemManAddrSubtype },
            { ".1.0.8802.1.1.2.1.4.2.1.2", SnmpOid.LldpRemManAddr },
            { ".1.0.8802.1.1.2.1.5.3791.1.3.1.1.6", SnmpOid.LldpRemPortNos},
            { ".1.0.8802.1.1.2.1.5.4623.1.2.1.1.4", SnmpOid.LldpLocPortMauType },
            { ".1.3.6.1.2.1.2.2.1.8", SnmpOid.IfOperStatus},
            { ".1.3.6.1.2.1.2.2.1.6", SnmpOid.IfPhysAddress},
            { ".1.0.8802.1.1.2.1.5.3791.1.2.1.1.1", SnmpOid.LldpLpdVal},
            { ".1.0.8802.1.1.2.1.2.7.1.3", SnmpOid.LldpFrameErrors},
        };
        private readonly List<string> oidControllersList = new List<string>
        {
            ".1.3.6.1.2.1.2.2.1.6",
        };
        /// <summary>
        /// Topology-phase walk order. TryGetNextOid steps through it by position, so order matters:
        /// subtype columns come before the columns whose format depends on them, and each table's
        /// index column comes before the columns that look up its entries.
        /// </summary>
        private readonly List<string> oidTopologyList = new List<string>()
        {
            ".1.0.8802.1.1.2.1.3.1",
            ".1.0.8802.1.1.2.1.3.2",
            ".1.0.8802.1.1.2.1.3.7.1.1",
            ".1.0.8802.1.1.2.1.3.7.1.2",
            ".1.0.8802.1.1.2.1.3.7.1.3",
            ".1.0.8802.1.1.2.1.3.8.1.1",
            ".1.0.8802.1.1.2.1.3.8.1.2",
            ".1.0.8802.1.1.2.1.1.7.1.1",
            ".1.0.8802.1.1.2.1.3.7.1.4",
            ".1.0.8802.1.1.2.1.5.3791.1.2.1.1.6",
            ".1.0.8802.1.1.2.1.4.1.1.2",
            ".1.0.8802.1.1.2.1.4.1.1.4",
            ".1.0.8802.1.1.2.1.4.1.1.5",
            ".1.0.8802.1.1.2.1.4.1.1.6",
            ".1.0.8802.1.1.2.1.4.1.1.7",
            ".1.0.8802.1.1.2.1.4.2.1.1",
            ".1.0.8802.1.1.2.1.4.2.1.2",
            ".1.0.8802.1.1.2.1.5.3791.1.3.1.1.6",
            ".1.0.8802.1.1.2.1.5.4623.1.2.1.1.4",
            ".1.3.6.1.2.1.2.2.1.8",
            ".1.3.6.1.2.1.2.2.1.6"
        };
        /// <summary>
        /// Details-phase walk order, stepped through by TryGetNextOid when snmpPhase is Details.
        /// </summary>
        private readonly List<string> oidDetailsList = new List<string>
        {
            ".1.0.8802.1.1.2.1.5.3791.1.2.1.1.1",
            ".1.0.8802.1.1.2.1.2.7.1.3",
        };
        /// <summary>
        /// Chooses which list TryGetNextOid steps through and whether the timer handler runs
        /// UpdateTopology.
        /// </summary>
        private SnmpPhase snmpPhase = SnmpPhase.Topology;
        /// <summary>
        /// Maps a local LLDP port number to the port object UpdateDevice last bound to it, so
        /// UpdateRemotePorts can find the local port named by each remote entry.
        /// </summary>
        private readonly Dictionary<int, IPort> ports = new Dictionary<int, IPort>();
        #endregion


        #region Constructors
        /// <summary>
        /// Only creates the state; no request is sent until ReadTopology.
        /// </summary>
        public SnmpTedProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities) : base(dataManager, settings, scannerUtilities)
        {
            requestCounter = new NumberGenerator();
            getNextSnmpRequests = new List<GetNextRequestMessage>();
            oidDevicePrefixes = new Dictionary<IDevice, string>();
            // The timer is created with 2000 and wired to SnmpTimer_Elapsed; ReadTopology and
            // ReadDetails start it.
            snmpTimer = new ScannerTimer(2000);
            snmpTimer.Elapsed += SnmpTimer_Elapsed;
            lldpDevices = new List<LldpDeviceSystemData>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// These return the field instances, not copies, so a caller that edits a list changes the
        /// walk order.
        /// </summary>
        public List<string> OidControllersList => oidControllersList;
        public List<string> OidTopologyList => oidTopologyList;
        /// <summary>
        /// Returns the same list as OidTopologyList.
        /// </summary>
        public List<string> OidWirelessTopologyList => oidTopologyList;
        public List<string> OidDetailsList => oidDetailsList;
        public Dictionary<string, SnmpOid> OidTable => oidTable;
        #endregion

        #region Methods
        /// <summary>
        /// Starts a topology walk from scratch: it resets the per-walk state, picks the eligible
        /// devices and sends the first GetNext to the first of them.
        /// </summary>
        public void ReadTopology()
        {
            IsActive = true;
            oidDevicePrefixes.Clear();
            snmpPhase = SnmpPhase.Topology;
            // Only devices with an IP address, a network mask and no AutoDetectPortLocationFailed
            // flag take part. The result is a separate list, so removals during the walk leave
            // DataManager.Devices unchanged.
            availableDevices = DataManager.Devices.ToList().Where(
                p => !p.RunState.HasFlag(DeviceTopologyState.AutoDetectPortLocationFailed)
                     && !string.IsNullOrEmpty(p.IPAddress)
                     && !string.IsNullOrEmpty(p.NetworkMask)).ToList();
            // Clearing the records before CreateNewDevice gives the first walked device a fresh
            // record at index 0.
            lldpDevices.Clear();
            CreateNewDevice();

            var device = availableDevices.FirstOrDefault();

            if (device != null)
            {
                var firstOid = oidTopologyList.First();
                oidDevicePrefixes[device] = firstOid;
                SendSnmpRequest(firstOid, device);
            }

            // The timer starts even when no device qualifies; then nothing is sent and only
            // SnmpTimer_Elapsed ends the run.
            snmpTimer.Start();
        }

        /// <summary>
        /// Starts a new LLDP record and points localSystemData and remoteSystemData at it, so
        /// replies handled afterwards fill this record and earlier records stay intact.
        /// </summary>
        private void CreateNewDevice()
        {
            localSystemData = new LldpLocalSystemData();
            remoteSystemData = new LldpRemoteSystemData();
            var deviceData = new LldpDeviceSystemData(localSystemData, remoteSystemData);
            lldpDevices.Add(deviceData);
        }

        /// <summary>
        /// Only switches the phase and starts the timer; it sends no request and leaves
        /// oidDevicePrefixes as it is.
        /// </summary>
        public void ReadDetails()
        {
            snmpPhase = SnmpPhase.Details;
            snmpTimer.Start();
        }

        /// <summary>
        /// Handles one captured packet that may carry an SNMP reply. Packets from this host's own
        /// MAC are ignored. A reply is used only if its sender is a known device, a walk is active,
        /// that device has a prefix and the request id is pending.
        /// </summary>
        public void ProcessSnmpResponse(Packet packet)
        {
            // The lowercased MAC text is compared with DataManager.MacAddress and with each
            // device's ChassisId, so those must use the same format.
            var sourceMac = packet.Ethernet.Source.ToString().ToLower(CultureInfo.InvariantCulture);

            IDevice device = null;

            if(sourceMac != DataManager.MacAddress)
            {
                device = DataManager.Devices.ToList().FirstOrDefault(p => p.ChassisId == sourceMac);
                ISnmpMessage response;
                try
                {
                    // VLAN-tagged frames carry the IPv4 packet one layer deeper; other frames are
                    // read as plain IPv4 UDP. Anything else, or a malformed packet, throws and is
                    // caught below.
                    var payload = packet.Ethernet.EtherType != EthernetType.VLanTaggedFrame
                        ? packet.Ethernet.IpV4.Udp.PayloadBuffer
                        : packet.Ethernet.VLanTaggedFrame.IpV4.Udp.PayloadBuffer;

                    // The parser is given a registry holding a "public" user with the default
                    // privacy pair; the requests themselves are SNMPv1 with the same community.
                    var users = new UserRegistry();
                    users.Add(new User(new OctetString("public"), DefaultPrivacyProvider.DefaultPair));
                    var messages = MessageFactory.ParseMessages(payload, 0, payload.Length, users);
                    // A packet with no message or no variables is dropped, because the code below
                    // and every handler read the first variable.
                    if (messages.Count == 0 || messages[0].Scope.Pdu.Variables.Count == 0)
                    {
                        return;
                    }
                    response = messages[0];
                }
                catch (Exception)
                {
                    // Parse failures are logged by method name only, and the packet is dropped.
                    Console.WriteLine("ProcessSnmpResponse");
                    return;
                }

                // Replies from senders that match no known device are parsed but then dropped.
                if (device != null)
                {
                    var currentPrefix = string.Empty;
                    // Refresh clears the prefixes, so replies that arrive after a refresh fail
                    // this lookup and are ignored.
                    if (IsActive && oidDevicePrefixes.TryGetValue(device, out currentPrefix))
                    {
                        // ToList copies the pending list before filtering, so removing the match
                        // below does not change the sequence being searched.
                        var pendingRequests = getNextSnmpRequests.ToList().Where(p => p.Scope.Pdu.RequestId == response.Scope.Pdu.RequestId);

                        // The reply's first variable names the OID the agent returned, which
                        // follows the one requested; its prefix decides whether the current column
                        // has more rows.
                        var currentOid = response.Scope.Pdu.Variables.First().Id.ToString();

                        if (pendingRequests.Any())
                        {
                            // Only replies matched to a pending request reach this call, so
                            // unrelated traffic does not touch the timer.
                            snmpTimer.Reset();

                            // Still inside the current column: the row is stored and the next
                            // request asks for the OID after the one just returned. For example,
                            // with prefix ".1.0.8802.1.1.2.1.3.7.1.1", a reply for
                            // ".1.0.8802.1.1.2.1.3.7.1.1.3" is stored and the next GetNext carries
                            // ".1.0.8802.1.1.2.1.3.7.1.1.3".
                            if (currentOid.StartsWith(currentPrefix))
                            {
                                ProcessDeviceData(device, currentPrefix, response);
                                getNextSnmpRequests.Remove(pendingRequests.FirstOrDefault());
                                SendSnmpRequest(currentOid, device);
                                return;
                            }
                            // The reply has left the column, so its value is not stored; the
                            // request is dropped and the walk moves to the next prefix in the
                            // phase's list.
                            getNextSnmpRequests.Remove(pendingRequests.FirstOrDefault());
                            if (TryGetNextOid(currentPrefix, out currentOid))
                            {
                                oidDevicePrefixes[device] = currentOid;
                                SendSnmpRequest(currentOid, device);
                                return;
                            }

                            // The device's list is used up, so it leaves both the prefix map and
                            // the devices still to walk.
                            oidDevicePrefixes.Remove(device);
                            availableDevices.Remove(device);
                            // With one device walked at a time, the map is now empty, so the next
                            // device is chosen here.
                            if (oidDevicePrefixes.Count == 0)
                            {
                                // Devices whose IP matches one of the finished device's local
                                // management addresses are dropped from the walk; localSystemData
                                // still points at the finished device's record at this point.
                                foreach (var locManAddrEntry in localSystemData.LocManAddrTable)
                                {
                                    foreach (var d in availableDevices.Where(p => p.IPAddress == locManAddrEntry.LldpLocManAddr).ToList())
                                    {
                                        availableDevices.Remove(d);
                                    }
                                }
                                device = availableDevices.FirstOrDefault();

                                if (device != null)
                                {
                                    // A new record is created only when another device follows, so
                                    // lldpDevices holds one record per walked device.
                                    CreateNewDevice();
                                    var firstOid = oidTopologyList.First();
                                    oidDevicePrefixes[device] = firstOid;
                                    Console.WriteLine(device.DeviceName);
                                    SendSnmpRequest(firstOid, device);
                                }
                            }

                            // No device is left, so the run ends here without waiting for the
                            // timer; the timer is stopped before the topology is applied.
                            if (!availableDevices.Any())
                            {
                                snmpTimer.Stop();
                                UpdateTopology();
                                NotifyCommunicationFinished();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the timer and forgets pending requests and prefixes; IsActive, lldpDevices and
        /// availableDevices are left as they are.
        /// </summary>
        public void Refresh()
        {
            snmpTimer.Stop();
            getNextSnmpRequests.Clear();
            oidDevicePrefixes.Clear();
        }

        /// <summary>
        /// Applies the collected records to every device in DataManager.Devices. Matched devices
        /// get IsDuplicated false and have their ports updated; unmatched devices get IsDuplicated
        /// true unless they are flagged AutoDetectPortLocationFailed.
        /// </summary>
        private void UpdateTopology()
        {
            foreach (var device in DataManager.Devices.ToList())
            {
                // Both fields are checked because UpdateDevice stores the chassis id in ChassisId
                // when the subtype is 4 and in DeviceName otherwise.
                var deviceData = lldpDevices.FirstOrDefault(p => p.LocalSystemData.LldpLocChassisId == device.ChassisId || p.LocalSystemData.LldpLocChassisId == device.DeviceName);

                if (deviceData != null)
                {
                    device.IsDuplicated = false;
                    UpdateDevice(device, deviceData);
                    UpdateRemotePorts(device, deviceData);
                }
                else 
                {
                    if (!device.RunState.HasFlag(DeviceTopologyState.AutoDetectPortLocationFailed))
                    {
                        device.IsDuplicated = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies a record's local data onto a device: the chassis id, one port per local LLDP port
        /// (reused by global index or newly created), port names, and the management address of
        /// each port's interface. It also fills the shared ports map that UpdateRemotePorts reads
        /// next.
        /// </summary>
        private IDevice UpdateDevice(IDevice device, LldpDeviceSystemData deviceData)
        {
            if (deviceData.LocalSystemData != null)
            {
                // Subtype 4 is the LLDP chassis id subtype for a MAC address, so the id goes into
                // ChassisId; any other subtype is stored as the device name.
                if (deviceData.LocalSystemData.LldpLocChassisIdSubtype == 4)
                {
                    device.ChassisId = deviceData.LocalSystemData.LldpLocChassisId;
                }
                else
                {
                    device.DeviceName = deviceData.LocalSystemData.LldpLocChassisId;
                }

                
                var isPortNew = false;
                foreach (var portData in deviceData.LocalSystemData.LocalPorts)
                {
                    // The global index is the last OID component of the port's lldpLocPortNum row,
                    // so an existing port with that index is reused and updated in place.
                    var port = device.GetPortByGlobalIndex(portData.LldpLocPortTableIndex);
                    if (port == null)
                    {
                        port = new Port();
                        isPortNew = true;
                        port.PortGlobalIndex = portData.LldpLocPortTableIndex;
                    }
                    // Remote points and the remote MAC are reset so that UpdateRemotePorts
                    // rebuilds them from this record alone; a port with no remote entries keeps
                    // "00:00:00:00:00:00".
                    port.RemotePoints.Clear();
                    port.PortID = portData.LldpLocPortId;
                    port.RemoteMAC = "00:00:00:00:00:00";
                    // Keyed by the local port number that remote entries name in
                    // LldpRemLocalPortNum; a later device with the same port number overwrites the
                    // entry.
                    ports[portData.LldpLocPortNum] = port;

                    if (deviceData.LocalSystemData.XPnoLocTable != null)
                    {
                        // Name entries are matched by local port number, not by table index.
                        var name = deviceData.LocalSystemData.XPnoLocTable.FirstOrDefault(p => p.LldpLocPortNum == portData.LldpLocPortNum);
                        if (name != null)
                        {
                            port.NameOfStation = name.LldpXPnoLocPortNoS;
                        }
                    }
                    
                    // The flag is cleared after adding, so a later port that already exists is not
                    // added a second time.
                    if (isPortNew)
                    {
                        isPortNew = false;

                        device.AddPort(port);
                    }

                    if (deviceData.LocalSystemData.LocManAddrTable != null)
                    {
                        // The index is the port's zero-based position in LocalPorts, which is walk
                        // order. The mask holds its first four bytes left-aligned, so shift = 31 -
                        // index: index 0 tests the top bit and index 31 the lowest. A mask byte of
                        // "C0" first therefore enables indexes 0 and 1.
                        var index = deviceData.LocalSystemData.LocalPorts.IndexOf(portData);
                        var shift = 31 - index;
                        var compareValue = 1 << shift;

                        foreach (var address in deviceData.LocalSystemData.LocManAddrTable)
                        {
                            // For index 32, shift is -1 and C# masks the shift count to 31, which
                            // would test index 0's bit; the index < 32 guard prevents this. Every
                            // address whose bit is set is written to the interface containing the
                            // port, so with several matches the last one in LocManAddrTable wins.
                            if (index < 32 && (address.LldpConfigManAddrPortsTxEnable & compareValue) != 0)
                            {
                                device.Interfaces.Where(p => p.PortList.Contains(port)).FirstOrDefault().IpAddress = address.LldpLocManAddr;
                            }
                        }
                    }
                }
            }

            return device;
        }

        /// <summary>
        /// Rebuilds each local port's remote points from the record's remote table, adds names from
        /// the remote name table, then copies the first remote point onto the port's own remote
        /// fields.
        /// </summary>
        private void UpdateRemotePorts(IDevice device, LldpDeviceSystemData deviceData)
        {
            if (deviceData.RemoteSystemData != null)
            {
                foreach (var item in deviceData.RemoteSystemData.RemotePorts)
                {
                    IPort port;
                    // Remote entries whose local port number was not bound in UpdateDevice are
                    // skipped.
                    if (ports.TryGetValue(item.LldpRemLocalPortNum, out port))
                    {
                        var remotePoint = new RemotePoint();
                        remotePoint.RemChassisIdSubtype = item.LldpRemChassisIdSubtype;

                        if (item.LldpRemChassisIdSubtype == 4)
                        {
                            remotePoint.RemoteMAC = item.LldpRemChassisId.Replace('-', ':');
                        }
                        else
                        {
                            remotePoint.RemoteNameOfStation = item.LldpRemChassisId;
                        }

                        remotePoint.RemotePortID = item.LldpRemPortId;
                        // The key is the count before adding, so keys run 0, 1, 2 and so on in the
                        // order the entries are added for this port.
                        port.RemotePoints[port.RemotePoints.Count] = remotePoint;
                    }
                }

                foreach (var item in deviceData.RemoteSystemData.XPnoRemTable)
                {
                    IPort port;
                    RemotePoint remotePoint;
                    if (ports.TryGetValue(item.LldpRemLocalPortNum, out port))
                    {
                        // The name is looked up by the remote table index taken from the OID and
                        // is applied only when a remote point with that key exists.
                        if (port.RemotePoints.TryGetValue(item.LldpRemLocalPortTableIndex, out remotePoint))
                        {
                            remotePoint.RemoteNameOfStation = item.LldpXPnoRemPortNoS;
                        }
                    }
                }
            }

            // Runs even when RemoteSystemData is null; only ports with at least one remote point
            // have their remote fields overwritten.
            foreach (var port in device.PortList)
            {
                if (port.RemotePoints.Count > 0)
                {
                    var remotePoint = port.RemotePoints.FirstOrDefault().Value;
                    port.RemChassisIdSubtype = remotePoint.RemChassisIdSubtype;
                    port.RemoteMAC = remotePoint.RemoteMAC;
                    port.RemoteNameOfStation = remotePoint.RemoteNameOfStation;
                    port.RemotePortID = remotePoint.RemotePortID;
                }
            }
        }

        /// <summary>
        /// Returns the prefix after currentOid in the current phase's list, or false at the end of
        /// the list. IndexOf gives -1 for a prefix not in the list, so the result is then the first
        /// entry. For example, in the Topology phase ".1.0.8802.1.1.2.1.3.1" at position 0 yields
        /// ".1.0.8802.1.1.2.1.3.2"; the last entry, at position 20, yields false.
        /// </summary>
        private bool TryGetNextOid(string currentOid, out string nextOid)
        {
            var oidList = new List<string>();
            var result = false;
            nextOid = string.Empty;

            switch (snmpPhase)
            {
                case SnmpPhase.Topology:
                    oidList = oidTopologyList;
                    break;
                case SnmpPhase.Details:
                    oidList = oidDetailsList;
                    break;
            }

            var currentIndex = oidList.IndexOf(currentOid) + 1;

            if (currentIndex < oidList.Count)
            {
                result = true;
                nextOid = oidList[currentIndex];
            }

            return result;
        }

        /// <summary>
        /// Sends one in-column reply to the handler for the column being walked, chosen by the
        /// current prefix. Local columns write to localSystemData and remote columns to
        /// remoteSystemData. Port descriptions, IfDesc and prefixes with no case here, such as the
        /// interface status and MAU type columns, are consumed without storing anything.
        /// </summary>
        private void ProcessDeviceData(IDevice device, string currentPrefix, ISnmpMessage response)
        {
            SnmpOid item;

            if (oidTable.TryGetValue(currentPrefix, out item))
            {
                switch (item)
                {
                    case SnmpOid.LldpLocChassisIdSubtype:
                        ProcessLocChassisIdSubtype(device, response, localSystemData);
                        return;
                    case SnmpOid.LldpLocChassisId:
                        ProcessLocChassisId(device, response, localSystemData);
                        return;
                    case SnmpOid.LldpLocPortNum:
                        ProcessLldpLocPortNum(response, localSystemData);
                        return;
                    case SnmpOid.LldpLocPortIdSubtype:
                        ProcessLldpLocPortIdSubtype(response, localSystemData);
                        return;
                    case SnmpOid.LldpPortId:
                        ProcessLldpLocPortId(response, localSystemData);
                        return;
                    case SnmpOid.LldpLocManAddrSubtype:
                        ProcessLldpLocManAddrSubtype(currentPrefix, response, localSystemData);
                        return;
                    case SnmpOid.LldpLocManAddr:
                        ProcessLldpLocManAddr(currentPrefix, response, localSystemData);
                        return;
                    case SnmpOid.LldpConfigManAddrPortsTxEnable:
                        ProcessLldpConfigManAddrPortsTxEnable(currentPrefix, response, localSystemData);
                        return;
                    case SnmpOid.LldpPortDesc:
                    case SnmpOid.IfDesc:
                        return;
                    case SnmpOid.LldpLocPortNos:
                        ProcessLldpXPnoLocPortNoS(response, localSystemData);
                        return;
                    case SnmpOid.LldpRemLocalPortNum:
                        ProcessLldpRemLocalPortNum(response, remoteSystemData);
                        return;
                    case SnmpOid.LldpRemChassisIdSubtype:
                        ProcessLldpRemChassisIdSubtype(response, remoteSystemData);
                        return;
                    case SnmpOid.LldpRemChassisId:
                        ProcessLldpRemChassisId(response, remoteSystemData);
                        return;
                    case SnmpOid.LldpRemPortIdSubtype:
                        ProcessLldpRemPortIdSubtype(response, remoteSystemData);
                        return;
                    case SnmpOid.LldpRemPortId:
                        ProcessLldpRemPortId(response, remoteSystemData);
                        return;
                    case SnmpOid.LldpRemManAddrSubtype:
                        ProcessLldpRemManAddrSubtype(currentPrefix, response, remoteSystemData);
                        return;
                    case SnmpOid.LldpRemManAddr:
                        ProcessLldpRemManAddr(currentPrefix, response, remoteSystemData);
                        return;
                    case SnmpOid.LldpRemPortNos:
                        ProcessLldpXPnoRemPortNoS(response, remoteSystemData);
                        return;
                }
            }
        }

        /// <summary>
        /// Reads an Integer32 value, and any other type leaves 0. The value is kept in
        /// currentChassisIdSubtype for the chassis id handler and also in the local record. As in
        /// every handler below, an exception is logged by name and the row is skipped.
        /// </summary>
        private void ProcessLocChassisIdSubtype(IDevice device, ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try{
                var result = response.Scope.Pdu.Variables[0];
                var value = 0;
                if (result.Data.TypeCode == SnmpType.Integer32)
                {
                    value = ((Integer32)result.Data).ToInt32();
                }
                currentChassisIdSubtype = value;
                localSystemData.LldpLocChassisIdSubtype = currentChassisIdSubtype;
            }
            catch(Exception e)
            {
                Console.WriteLine("ProcessLocChassisIdSubtype");
            }
            
        }

        /// <summary>
        /// Subtype 4 is read as a MAC address from the raw encoded bytes; any other subtype keeps
        /// the value's string form.
        /// </summary>
        private void ProcessLocChassisId(IDevice device, ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try
            {
                var result = response.Scope.Pdu.Variables[0];
                if (currentChassisIdSubtype == 4)
                {
                    localSystemData.LldpLocChassisId = ConvertOctetStringToMacAddress(result.Data.ToBytes()).Replace("-", ":");
                }
                else
                {
                    localSystemData.LldpLocChassisId = result.Data.ToString();
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("ProcessLocChassisId");
            }
            
        }

        /// <summary>
        /// Creates one local port entry per row. The table index is the OID's last component, and
        /// the port number is the Integer32 value (0 for any other type). The later local port
        /// columns look these entries up, so this column must be walked first.
        /// </summary>
        private void ProcessLldpLocPortNum(ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try{
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            var portData = new LldpLocPortTableEntry();

            var value = 0;
            if (result.Data.TypeCode == SnmpType.Integer32)
            {
                value = ((Integer32)result.Data).ToInt32();
            }

            portData.LldpLocPortTableIndex = GetPortIndex(currentPort);
            portData.LldpLocPortNum = value;
            localSystemData.LocalPorts.Add(portData);
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpLocPortNum");
            }
        }

        private void ProcessLldpLocPortIdSubtype(ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            var portIndex = GetPortIndex(currentPort);
            // Single throws when no entry or more than one entry has this index; the exception is
            // caught below and the value is lost.
            var portData = localSystemData.LocalPorts.Single(p => p.LldpLocPortTableIndex == portIndex);
            var value = 0;
            if (result.Data.TypeCode == SnmpType.Integer32)
            {
                value = ((Integer32)result.Data).ToInt32();
            }

            portData.LldpLocPortIdSubtype = value;
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpLocPortIdSubtype");
            }
        }

        private void ProcessLldpLocPortId(ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            // The index is the OID's last component, the same key ProcessLldpLocPortNum stored.
            var portIndex = GetPortIndex(currentPort);
            var portData = localSystemData.LocalPorts.Single(p => p.LldpLocPortTableIndex == portIndex);
            portData.LldpLocPortId = result.Data.ToString();
            }
            catch (Exception e) { 
            Console.WriteLine("ProcessLldpLocPortId");
            }
        }

        /// <summary>
        /// Creates one management address entry per row, keyed by the OID text after the prefix;
        /// the address and port-enable columns use that key to find it again.
        /// </summary>
        private void ProcessLldpLocManAddrSubtype(string currentPrefix, ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentManAddr = result.Id.ToString();
            var entry = new LldpLocManAddrTableEntry();
            var value = 0;
            if (result.Data.TypeCode == SnmpType.Integer32)
            {
                value = ((Integer32)result.Data).ToInt32();
            }

            entry.LldpLocManAddrSubtype = value;
            entry.EntryIndex = GetLocManAddrIndex(currentManAddr, currentPrefix);
            localSystemData.LocManAddrTable.Add(entry);
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpLocManAddrSubtype");
            }
        }

        private void ProcessLldpLocManAddr(string currentPrefix, ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try{
            var result = response.Scope.Pdu.Variables[0];
            var currentManAddr = result.Id.ToString();
            var entryIndex = GetLocManAddrIndex(currentManAddr, currentPrefix);
            // The subtype and address prefixes differ only in their last component, so a row's
            // suffix is the same in both columns and finds the entry created earlier.
            var entry = localSystemData.LocManAddrTable.Single(e => e.EntryIndex == entryIndex);
            // Bytes 2 to 5 of the encoded value are read as an IPv4 address.
            entry.LldpLocManAddr = ConvertOctetStringToIpAddress(result.Data.ToBytes());
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpLocManAddr");
            }
        }

        /// <summary>
        /// Sets the port-enable mask on the matching management address entry. The entry is found
        /// by the index suffix, but when nothing matches or the table has exactly one entry the
        /// first entry is used, so a single-address device gets its mask even when the suffixes
        /// differ.
        /// </summary>
        private void ProcessLldpConfigManAddrPortsTxEnable(string currentPrefix, ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentManAddr = result.Id.ToString();
            var entryIndex = GetLocManAddrIndex(currentManAddr, currentPrefix);
            var entry = localSystemData.LocManAddrTable.FirstOrDefault(e => e.EntryIndex == entryIndex);
            if (entry == null || localSystemData.LocManAddrTable.Count == 1)
            {
                entry = localSystemData.LocManAddrTable.FirstOrDefault();
            }
            if (entry != null) { 
            // Drops the tag and length bytes, joins the remaining hex text and left-aligns its
            // first four bytes in one number, so the first port is the top bit. For example, a
            // single content byte of 0xC0 gives "C0000000".
            var value = ReplaceNonPrintableCharacters(result.Data.ToBytes()).Substring(6).Replace(" ", string.Empty).PadRight(8, '0').Substring(0, 8);
            // HexNumber parsing keeps the bit pattern, so a top byte of 0x80 or above gives a
            // negative int: "C0000000" becomes -1073741824, and the & test in UpdateDevice still
            // finds the set bits.
            entry.LldpConfigManAddrPortsTxEnable = int.Parse(value, NumberStyles.HexNumber);
            }
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpConfigManAddrPortsTxEnable");
            }
        }

        /// <summary>
        /// Records a port name under the local port number taken from the OID's last component.
        /// </summary>
        private void ProcessLldpXPnoLocPortNoS(ISnmpMessage response, LldpLocalSystemData localSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            var portData = new LldpXPnoLocTableEntry();

            portData.LldpLocPortNum = GetPortIndex(currentPort);
            portData.LldpXPnoLocPortNoS = result.Data.ToString();
            localSystemData.XPnoLocTable.Add(portData);
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpXPnoLocPortNoS");
            }
        }

        /// <summary>
        /// Creates one remote port entry per row, keyed by the OID's last component; the Integer32
        /// value is the local port the neighbour was seen on. The other remote port columns look
        /// entries up by that key, so this column must be walked first.
        /// </summary>
        private void ProcessLldpRemLocalPortNum(ISnmpMessage response, LldpRemoteSystemData remoteSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            var portData = new LldpRemLocalPortTableEntry();
            var value = 0;
            if (result.Data.TypeCode == SnmpType.Integer32)
            {
                value = ((Integer32)result.Data).ToInt32();
            }

            portData.LldpRemLocalPortTableIndex = GetPortIndex(currentPort);
            portData.LldpRemLocalPortNum = value;
            remoteSystemData.RemotePorts.Add(portData);
            }catch(Exception e)
            {
                Console.WriteLine("ProcessLldpRemLocalPortNum");
            }
        }

        private void ProcessLldpRemChassisIdSubtype(ISnmpMessage response, LldpRemoteSystemData remoteSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            var portIndex = GetPortIndex(currentPort);
            var portData = remoteSystemData.RemotePorts.Single(p => p.LldpRemLocalPortTableIndex == portIndex);
            var value = 0;
            if (result.Data.TypeCode == SnmpType.Integer32)
            {
                value = ((Integer32)result.Data).ToInt32();
            }

            portData.LldpRemChassisIdSubtype = value;
            }
            catch(Exception e)
            {
                Console.WriteLine("ProcessLldpRemChassisIdSubtype");
            }
        }

        /// <summary>
        /// Subtype 4 gives a MAC address formatted from the encoded bytes, and other subtypes keep
        /// the string form. This relies on the subtype column being walked first, as it is in
        /// oidTopologyList.
        /// </summary>
        private void ProcessLldpRemChassisId(ISnmpMessage response, LldpRemoteSystemData remoteSystemData)
        {
            try
            {
                var result = response.Scope.Pdu.Variables[0];
                var currentPort = result.Id.ToString();
                var portIndex = GetPortIndex(currentPort);
                var portData = remoteSystemData.RemotePorts.Single(p => p.LldpRemLocalPortTableIndex == portIndex);
                if (portData.LldpRemChassisIdSubtype == 4)
                {
                    portData.LldpRemChassisId = ConvertOctetStringToMacAddress(result.Data.ToBytes());
                }
                else
                {
                    portData.LldpRemChassisId = result.Data.ToString();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpRemChassisId");
            }
        }

        private void ProcessLldpRemPortIdSubtype(ISnmpMessage response, LldpRemoteSystemData remoteSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            var portIndex = GetPortIndex(currentPort);
            var portData = remoteSystemData.RemotePorts.Single(p => p.LldpRemLocalPortTableIndex == portIndex);
            var value = 0;
            if (result.Data.TypeCode == SnmpType.Integer32)
            {
                value = ((Integer32)result.Data).ToInt32();
            }

            portData.LldpRemPortIdSubtype = value;
            }
            catch(Exception e)
            {
                Console.WriteLine("ProcessLldpRemPortIdSubtype");
            }
        }

        private void ProcessLldpRemPortId(ISnmpMessage response, LldpRemoteSystemData remoteSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            var portIndex = GetPortIndex(currentPort);
            var portData = remoteSystemData.RemotePorts.Single(p => p.LldpRemLocalPortTableIndex == portIndex);
            portData.LldpRemPortId = result.Data.ToString();
            }
            catch(Exception e)
            {
                Console.WriteLine("ProcessLldpRemPortId");
            }
        }

        /// <summary>
        /// Uses the same scheme as the local management address table: each entry is keyed by the
        /// OID suffix after the prefix.
        /// </summary>
        private void ProcessLldpRemManAddrSubtype(string currentPrefix, ISnmpMessage response, LldpRemoteSystemData remoteSystemData)
        {
            try {
                var result = response.Scope.Pdu.Variables[0];
                var currentManAddr = result.Id.ToString();
                var entry = new LldpRemManAddrTableEntry();
                var value = 0;
                if (result.Data.TypeCode == SnmpType.Integer32)
                {
                    value = ((Integer32)result.Data).ToInt32();
                }

                entry.LldpRemManAddrSubtype = value;
                entry.EntryIndex = GetLocManAddrIndex(currentManAddr, currentPrefix);
                remoteSystemData.RemManAddrTable.Add(entry);
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpRemManAddrSubtype");
            }
        }

        private void ProcessLldpRemManAddr(string currentPrefix, ISnmpMessage response, LldpRemoteSystemData remoteSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentManAddr = result.Id.ToString();
            var entryIndex = GetLocManAddrIndex(currentManAddr, currentPrefix);
            var entry = remoteSystemData.RemManAddrTable.Single(e => e.EntryIndex == entryIndex);
            entry.LldpRemManAddr = ConvertOctetStringToIpAddress(result.Data.ToBytes());
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpRemManAddr");
            }
        }

        /// <summary>
        /// Keeps both the OID's last component, which UpdateRemotePorts uses as the remote point
        /// key, and its second-to-last, which finds the local port. For example, an OID ending in
        /// ".7.2" gives table index 2 and local port number 7.
        /// </summary>
        private void ProcessLldpXPnoRemPortNoS(ISnmpMessage response, LldpRemoteSystemData remoteSystemData)
        {
            try { 
            var result = response.Scope.Pdu.Variables[0];
            var currentPort = result.Id.ToString();
            var portData = new LldpXPnoRemTableEntry();

            portData.LldpRemLocalPortTableIndex = GetPortIndex(currentPort);
            portData.LldpRemLocalPortNum = GetPortXPnoIndex(currentPort);
            portData.LldpXPnoRemPortNoS = result.Data.ToString();
            remoteSystemData.XPnoRemTable.Add(portData);
            }
            catch (Exception e)
            {
                Console.WriteLine("ProcessLldpXPnoRemPortNoS");
            }
        }

        /// <summary>
        /// Returns the OID's last numeric component, so "...1.3.7.1.1.5" gives 5. int.Parse throws
        /// on a non-number, and the calling handler catches that.
        /// </summary>
        private int GetPortIndex(string oid)
        {
            var parts = oid.Split('.');
            return int.Parse(parts[parts.Length - 1]);
        }

        /// <summary>
        /// Returns the second-to-last component, so "...7.2" gives 7.
        /// </summary>
        private int GetPortXPnoIndex(string oid)
        {
            var parts = oid.Split('.');
            return int.Parse(parts[parts.Length - 2]);
        }

        /// <summary>
        /// Returns the OID text after the prefix, leading dot included: for a prefix P and OID P +
        /// ".1.5" it returns ".1.5". It serves only as a key that pairs rows across columns.
        /// </summary>
        private string GetLocManAddrIndex(string oid, string prefix)
        {
            return oid.Substring(prefix.Length);
        }

        /// <summary>
        /// Turns an encoded octet string into lowercase colon-separated hex. Substring(6) drops the
        /// first two bytes, the tag and a one-byte length, so bytes 04 06 AA BB CC DD EE FF give
        /// "aa:bb:cc:dd:ee:ff".
        /// </summary>
        private string ConvertOctetStringToMacAddress(byte[] bytes)
        {
            return ReplaceNonPrintableCharacters(bytes).Substring(6).Trim().Replace(' ',':').ToLower(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Skips the tag and length bytes and reads the next four bytes as IPv4; fewer than six
        /// bytes make Array.Copy throw, which the caller catches.
        /// </summary>
        private string ConvertOctetStringToIpAddress(byte[] bytes)
        {
            var buffer = new byte[4];
            Array.Copy(bytes, 2, buffer, 0, 4);
            return new IPAddress(buffer).ToString();
        }

        /// <summary>
        /// Renders every byte as two uppercase hex digits followed by a space, so bytes 04 01 C0
        /// give "04 01 C0 ". Each byte takes three characters, which is why callers skip six
        /// characters to drop two bytes.
        /// </summary>
        private string ReplaceNonPrintableCharacters(byte[] bytes)
        {
            var result = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                result.Append(bytes[i].ToString("X2") + " ");
            }
            return result.ToString();
        }

        /// <summary>
        /// Builds an SNMPv1 GetNext for one OID with community "public" and a fresh request id,
        /// records it as pending, and queues a packet to the device's MAC and IP. The request is
        /// recorded before the MAC check, so when DataManager.MacAddress is empty it stays pending
        /// but nothing is sent.
        /// </summary>
        private void SendSnmpRequest(string oid, IDevice device)
        {
            var message = new GetNextRequestMessage((int)requestCounter.NextId,
                            VersionCode.V1,
                            new OctetString("public"),
                            new List<Variable>
                            {
                    new Variable(new ObjectIdentifier(oid))
                            }
                            );
            getNextSnmpRequests.Add(message);
            var localIpAddress = GetDscIpAddress(device);
            var localMacAddress = DataManager.MacAddress;

            if (!string.IsNullOrEmpty(localMacAddress))
            {
                var packet = BuildSnmpPacket(localMacAddress, localIpAddress, device.ChassisId, device.IPAddress, message);
                Utilities.Communication.NormalBuffer.Enqueue(packet);
            }
        }

        /// <summary>
        /// Stacks Ethernet, IPv4, UDP and the encoded SNMP message, with port 161 on both ends of
        /// the UDP layer.
        /// </summary>
        private Packet BuildSnmpPacket(string sourceMac, string sourceIp, string destinationMac, string destinationIp, GetNextRequestMessage message)
        {
            var ethernetLayer = LayerBuilder.BuildEthernetLayer(sourceMac, destinationMac);
            var ipLayer = LayerBuilder.BuildIpV4Layer(sourceIp, destinationIp);
            var udpLayer = LayerBuilder.BuildUdpLayer(161, 161);
            var payloadLayer = LayerBuilder.BuildPayloadLayer(message.ToBytes());
            var builder = new PacketBuilder(ethernetLayer, ipLayer, udpLayer, payloadLayer);
            var packet = builder.Build(DateTime.Now);
            return packet;
        }
        #endregion

        #region Events

        /// <summary>
        /// Timeout path: stops the timer, applies the topology only in the Topology phase, then
        /// signals that communication finished. Pending requests and prefixes are left in place.
        /// </summary>
        public void SnmpTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            snmpTimer.Stop();
            if (snmpPhase == SnmpPhase.Topology)
            {
                UpdateTopology();
            }
            NotifyCommunicationFinished();
        }
        #endregion
        #region New Methods
        /// <summary>
        /// Only managed cleanup is done: the timer is released when this is called from Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                snmpTimer?.Dispose();
            }
        }

        /// <summary>
        /// Disposes the timer and suppresses finalization, following the standard dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        
        #endregion

    }
}
