/*
 * Runs the SNMP side of a scan in hybrid form: each response goes to a message processor built by
 * SnmpHybridProcessorFactory over the same SnmpScanData this class reads. After the topology
 * phase, UpdateDevicePorts moves collected port, Wi-Fi and remote-point data onto a device and has
 * the DataManager swap ghost ports and drop unknown ones. ResolveDuplicatedDevices creates merged
 * copies of controllers linked through ItfTable in the controller phase, then in the topology
 * phase aligns ports with those copies and folds together devices sharing an interface ChassisId.
 * IdentifyControllers, ReadTopology and Refresh clear the shared tables.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Interfaces;
using Dorroro.Scanner.Utilities.Extensions;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Snmp.SnmpProcessing.Factories;

namespace Dorroro.Scanner.Snmp
{
    public class SnmpHybridProcessor : ProcessorBase, ISnmpProcessor
    {
        /// <summary>
        /// The same instance is handed to the message processor in the constructor, so both work on
        /// one set of tables; the methods below read and clear them.
        /// </summary>
        private readonly SnmpScanData snmpScanData;
        /// <summary>
        /// Each processor owns its own OID table and lists; the OidTable and Oid*List properties
        /// below pass through to them.
        /// </summary>
        private readonly IOidTable oidTable = new AllOidTable();
        private readonly IOidList oidControllersList = new ControllerOidList();
        private readonly IOidList oidTopologyList = new TopologyOidList();
        private readonly IOidList oidWirelessTopologyList = new WirelessTopologyOidList();           
        private readonly IOidList oidDetailsList = new DetailsOidList();
        private readonly IOidList oidWirelessDetailsList = new WirelessDetailsOidList();
        private readonly ISnmpMessageProcessor snmpProcessor;

        public SnmpHybridProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities)
            : base(dataManager, settings, scannerUtilities)
        {
            // Created before the factory call because the factory receives it.
            this.snmpScanData = new SnmpScanData(dataManager, settings);
            this.snmpProcessor = new SnmpHybridProcessorFactory().Create(this.snmpScanData);
        }

        private const Int32 MaxPortIndex = 128;

        public Dictionary<String, SnmpOid> OidTable { get { return this.oidTable.OidTable; } }
        public List<String> OidControllersList { get { return this.oidControllersList.OidList; } }
        public List<String> OidTopologyList { get { return this.oidTopologyList.OidList; } }
        public List<String> OidWirelessTopologyList { get { return this.oidWirelessTopologyList.OidList; } }
        public List<String> OidDetailsList { get { return this.oidDetailsList.OidList; } }
        public List<String> OidWirelessDetailsList
        {
            get
            {
                // Every read reloads the list from Settings.OidDirectory and stores it in
                // Settings.OidList, so reading the property has a side effect and reflects the
                // directory at that moment; the result is the Oid of each loaded entry, in loaded
                // order.
                OidList list = OidList.Load(this.Settings.OidDirectory);
                this.Settings.OidList = list;
                return list.Oids.Select(p => p.Oid).ToList();
            }
        }

        public void IdentifyControllers()
        {
            // Only the interface MAC table is reset here; ResolveDuplicatedControllers later
            // matches controllers against it.
            this.snmpScanData.IfMacAddresses.Clear();

        }

        public void ReadTopology()
        {
            // Clears the five tables used during topology handling; IfMacAddresses is kept, so
            // controller matches from the controller phase survive into the topology phase.
            this.snmpScanData.IfDescTable.Clear();            
            this.snmpScanData.WirelessIfDescTable.Clear();            
            this.snmpScanData.WiFiTable.Clear();
            this.snmpScanData.RemotePoints.Clear();            
            this.snmpScanData.Ports.Clear();      
        }

        public void Refresh()
        {
            // Clears the union of the tables reset by IdentifyControllers and ReadTopology.
            this.snmpScanData.IfMacAddresses.Clear();
            this.snmpScanData.IfDescTable.Clear();             
            this.snmpScanData.WirelessIfDescTable.Clear();
            this.snmpScanData.Ports.Clear();            
            this.snmpScanData.WiFiTable.Clear();
            this.snmpScanData.RemotePoints.Clear();            
        }

       public void UpdateDevicePorts(Velteza.Scanner.Domain.Interfaces.IScannerDevice device, SnmpPhase phase)
        {
           // Updating ports after scan of topology values 
           if (phase == SnmpPhase.Topology)
           {
               // Only the topology phase updates ports. Wired and Wi-Fi ports are looked up
               // separately through the same out variable, so a device found in both tables goes
               // through CopyPorts twice.
               List<Velteza.Scanner.Domain.Interfaces.IScannerPort> portList;
               if (this.snmpScanData.Ports.TryGetPortList(device, out portList))
               {
                  this.CopyPorts(device, portList);
               }

               if (this.snmpScanData.WiFiTable.TryGetPortList(device, out portList))
               {
                   // Wireless ports get their ChassisId and pruning first, so the remote-point and
                   // ghost-port steps in CopyPorts see the updated port data.
                   this.UpdateWirelessMacAddresses(device, portList);
                   this.CopyPorts(device, portList);
               }
 
           }
        }
        // 303.100.500.000.02.000
        private void CopyPorts(Velteza.Scanner.Domain.Interfaces.IScannerDevice device, List<Velteza.Scanner.Domain.Interfaces.IScannerPort> portList)
        {
            // Order matters: remote points are set on the scanned port objects first, then those
            // ports are reconciled against the device, and only after that is the device's control
            // interface chosen.
            this.UpdateRemotePort(portList);
            this.UpdatePorts(device, portList);
            this.UpdateInterfaces(device);
        }
        // 303.100.500.900.08.000
        private void UpdateRemotePort(List<Velteza.Scanner.Domain.Interfaces.IScannerPort> portList)
        {
            // For each scanned port with a RemotePoints entry, the old remote points are cleared
            // before the entry's points are added, so repeated scans replace them rather than pile
            // them up; only the Value of each pair in the entry is used.
            foreach (var port in portList)
            {
                Dorroro.Scanner.DataStructures.RemotePointsTableEntry remotePointEntry;
                if (this.snmpScanData.RemotePoints.TryGetValue(port, out remotePointEntry))
                {
                    // 9.52.03.10.136: Clear remote points
                    port.ClearRemotePoints();
                    foreach (var relatedPort in remotePointEntry.RemotePoints)
                    {
                        port.AddRemotePoint(relatedPort.Value);
                    }
                }

               // Runs for every port, including those without a RemotePoints entry.
               port.UpdateRemoteData();
            }
        }
        // 303.100.500.000.02.000
        private void UpdatePorts(Velteza.Scanner.Domain.Interfaces.IScannerDevice device, List<Velteza.Scanner.Domain.Interfaces.IScannerPort> portList)
        {
            // Reconciles scanned ports with the device's own ports: a scanned port the device
            // cannot match goes to removePorts; if the device's match is a ghost port, that ghost
            // goes to ghostPorts and the scanned port to removePorts; a non-ghost match leaves
            // both lists untouched.
            var ghostPorts = new List<Velteza.Scanner.Domain.Interfaces.IScannerPort>();
            var removePorts = new List<Velteza.Scanner.Domain.Interfaces.IScannerPort>();            
            foreach (var portData in portList.ToList())
            {
                Velteza.Scanner.Domain.Interfaces.IScannerPort port = device.GetPort(portData);
                if (port == null)
                {
                    removePorts.Add(portData);
                }
                // port already exists
                else
                {
                    if (port.IsGhostPort)
                    {
                        ghostPorts.Add(port);
                        removePorts.Add(portData);
                    }
                }
            }

            // Called once per device, even when both lists are empty.
            this.DataManager.ChangePorts(device, ghostPorts, removePorts); 
        }
        //303.100.500.000.233.000
        private void UpdateInterfaces(Velteza.Scanner.Domain.Interfaces.IScannerDevice device)
        {
            // Picks the first interface whose NameOfStation equals the device's under
            // invariant-culture case-insensitive comparison, e.g. device "plc-1" matches interface
            // "PLC-1"; a device that already has an ItfTable entry keeps its current control
            // interface.
            var pnInterface = device.ScannerInterfaces.ToList().FirstOrDefault(p => p.NameOfStation.Equals(device.NameOfStation, StringComparison.InvariantCultureIgnoreCase));
            if(pnInterface != null)
            {
                Dorroro.Scanner.DataStructures.ItfTableEntry intfRelation;
                if (!this.DataManager.ItfTable.TryGetEntry(device, out intfRelation))
                {
                    device.SetControlToPnInterface(pnInterface);
                }
            }
        }

        #region Base Process             
        /// <summary>
        /// not needed for hybrid processing
        /// </summary>
        /// <param name="device"></param>
        /// <param name="snmpPhase"></param>
        /// <returns></returns>
        public bool ReadNext(Velteza.Scanner.Domain.Interfaces.IScannerDevice device, SnmpPhase snmpPhase)
        {
            return true;
        }

        /// <summary>
        ///  Process device related snmp data 
        /// </summary>
        /// <param name="device"></param>
        /// <param name="currentOidPrefix"></param>
        /// <param name="response"></param>
        public void ProcessDeviceData(Velteza.Scanner.Domain.Interfaces.IScannerDevice device, string currentOidPrefix, ISnmpMessage response)
        {
            // Parsing and storing the response is left entirely to the factory-built processor;
            // this method only wraps the raw message in SnmpResponse.
            var snmpResponse = new SnmpResponse(response);
            this.snmpProcessor.Process(device, snmpResponse);            
        }
        #endregion

        #region Devices

        // wlanIfTable
        private void UpdateWirelessMacAddresses(Velteza.Scanner.Domain.Interfaces.IScannerDevice device, List<Velteza.Scanner.Domain.Interfaces.IScannerPort> portList)
        {
            // PortDesc is read as an interface index: PortDesc "3" looks up index 3 of this device
            // in WirelessIfDescTable and copies that row's IfDesc into ChassisId. A non-numeric
            // PortDesc, or an index without a row, leaves the port unchanged.
            foreach (var portData in portList.ToList())
            {
                int index;
                Dorroro.Scanner.DataStructures.SnmpIfDescTableEntry snmpIfDescEntry;
                if (int.TryParse(portData.PortDesc, out index))
                {
                    // wirelessIfDescTable
                    if (this.snmpScanData.WirelessIfDescTable.TryGetIfMac(device, index, out snmpIfDescEntry))
                    {
                        portData.ChassisId = snmpIfDescEntry.IfDesc;
                    }
                }           
            }

            // Remove wireless ports without remote data (wiFiClient is not present)
            foreach (var port in device.ScannerPorts.Where(p => p.IsWireless).ToList())
            {
                // Any wireless port of the device for which portList has no remote-MAC match is
                // removed; the ToList snapshot above keeps RemovePort from changing the sequence
                // being enumerated.
                if (!portList.ContainsPortWithRemoteMac(port))
                {
                    device.RemovePort(port);
                }
            }
        }

        public void ResolveDuplicatedDevices(SnmpPhase phase)
        {
            // The controller phase builds merged controllers; the topology phase first aligns
            // ports of originals with their merged copies, then merges devices that share a
            // ChassisId. Any other phase does nothing.
            switch (phase)
            {
                case SnmpPhase.Controller:
                    this.ResolveDuplicatedControllers();                    
                    break;
                case SnmpPhase.Topology:  
                   this.UpdateDuplicatedInterfaces();
                   this.MergeDuplicatedDevices();
                    break;
            }   
        }

        private void MergeDuplicatedDevices()
        {
            // Works on a copy of the device list: each device is taken out of it before
            // comparison, so it is never matched with itself, and a false Remove means an earlier
            // device already absorbed it, so it is skipped.
            List<Velteza.Scanner.Domain.Interfaces.IScannerDevice> devices = this.DataManager.Devices.ToList();

            foreach (var device in devices.ToList())
            {
                if (!devices.Remove(device))
                {
                    continue;
                }

                // Two devices count as duplicates when they share a non-empty interface ChassisId.
                foreach (var deviceToRemove in devices.Where(p => p.ScannerInterfaces.Any(s => !string.IsNullOrEmpty(s.ChassisId) && device.ScannerInterfaces.Any(k => s.ChassisId.Equals(k.ChassisId)))).ToList())
                {
                    foreach (var pnInterface in device.ScannerInterfaces)
                    {
                        var foundInterface = deviceToRemove.ScannerInterfaces.FirstOrDefault(s => !string.IsNullOrEmpty(s.ChassisId) && s.ChassisId.Equals(pnInterface.ChassisId));
                        if (foundInterface != null)
                        {
                            pnInterface.IpAddress = !string.IsNullOrEmpty(foundInterface.IpAddress) ? foundInterface.IpAddress : pnInterface.IpAddress;
                            pnInterface.NetworkMask = !string.IsNullOrEmpty(foundInterface.NetworkMask) ? foundInterface.NetworkMask : pnInterface.NetworkMask;
                            pnInterface.GatewayIp = !string.IsNullOrEmpty(foundInterface.GatewayIp) ? foundInterface.GatewayIp : pnInterface.GatewayIp;
                            pnInterface.ChassisId = !string.IsNullOrEmpty(foundInterface.ChassisId) ? foundInterface.ChassisId : pnInterface.ChassisId;
                        }

                        // Taking the duplicate out of the working list stops the outer loop from
                        // visiting it later; the DataManager call drops it from the managed
                        // devices.
                        devices.Remove(deviceToRemove);
                        this.DataManager.RemoveDevice(deviceToRemove);
                    }
                }
            }
        }

        // if a controller can not be identify by src mac-address include identification on (processed) ItfTable
        private void ResolveDuplicatedControllers()
        {
            // duplicatedControllers gathers newly created merged devices to add at the end;
            // mergedDevices gathers older merged devices whose links were redirected, to remove at
            // the end.
            var duplicatedControllers = new List<Velteza.Scanner.Domain.Interfaces.IScannerDevice>();
            var mergedDevices = new List<Velteza.Scanner.Domain.Interfaces.IScannerDevice>();

            foreach (var device in this.DataManager.Controllers.ToList())
            {
                List<Velteza.Scanner.Domain.Interfaces.IScannerDevice> devices;
                // A controller with IfMacAddresses matches is grouped with them; the first match
                // is the template for a new merged device, which is created only when ItfTable has
                // no entry for the matched devices.
                if (this.snmpScanData.IfMacAddresses.TryGetMatches(device, out devices))
                {
                    if (devices.Any())
                    {
                        var firstDevice = devices.First();
                        Dorroro.Scanner.DataStructures.ItfTableEntry intfRelation;
                        if (!this.DataManager.ItfTable.TryGetEntry(devices, out intfRelation))
                        {
                            var mergedDevice = this.DataManager.DomainFactory.CreateDevice();

                            // The new merged device copies the first match, is flagged IsMerged,
                            // gets the DataManager's device control, is paired with the controller
                            // in IfMacAddresses, and is linked from the first match in ItfTable.
                            this.CopyDeviceData(firstDevice, mergedDevice);

                            mergedDevice.IsMerged = true;
                            mergedDevice.SetControlInterface(this.DataManager.DeviceControl);
                            this.snmpScanData.IfMacAddresses.Add(mergedDevice, device);
                            firstDevice.IsDuplicated = true;

                            duplicatedControllers.Add(mergedDevice);

                            intfRelation = new Dorroro.Scanner.DataStructures.ItfTableEntry(firstDevice, mergedDevice);
                            this.DataManager.ItfTable.Add(intfRelation);
                        }

                        // Every matched device is linked to the group's merged device. One without
                        // an entry gets a new link and, unless it is itself merged, the
                        // IsDuplicated flag; one linked to a different merged device is redirected
                        // and the old merged device is queued for removal. E.g. matches D1 and D2
                        // with no entries create M from D1, and D2 then gets a link to M.
                        foreach (var duplicateDevice in devices)
                        {
                            Dorroro.Scanner.DataStructures.ItfTableEntry knownMergedController;
                            if (!this.DataManager.ItfTable.TryGetEntry(duplicateDevice, out knownMergedController))
                            {
                                knownMergedController = new Dorroro.Scanner.DataStructures.ItfTableEntry(duplicateDevice, intfRelation.MergedDevice);

                                if (!duplicateDevice.IsMerged) duplicateDevice.IsDuplicated = true;

                                this.DataManager.ItfTable.Add(knownMergedController);
                            }

                            // Clean up merged controller with different interfaces
                            else if (knownMergedController.MergedDevice != intfRelation.MergedDevice)
                            {
                                mergedDevices.Add(knownMergedController.MergedDevice);
                                knownMergedController.MergedDevice = intfRelation.MergedDevice;
                            }
                        }
                    }

                }

                // single devices - but has itfTable relation
                else
                {
                    Dorroro.Scanner.DataStructures.ItfTableEntry intfRelation;
                    // A controller without matches still gets its own merged copy, linked from it
                    // in ItfTable, unless it already has an entry.
                    if (!this.DataManager.ItfTable.TryGetEntry(device, out intfRelation))
                    {
                        var mergedDevice = this.DataManager.DomainFactory.CreateDevice();

                        this.CopyDeviceData(device, mergedDevice);

                        mergedDevice.IsMerged = true;
                        mergedDevice.SetControlInterface(this.DataManager.DeviceControl);
                        device.IsDuplicated = true;
                        this.snmpScanData.IfMacAddresses.Add(mergedDevice, device);

                        duplicatedControllers.Add(mergedDevice);

                        intfRelation = new Dorroro.Scanner.DataStructures.ItfTableEntry(device, mergedDevice);
                        this.DataManager.ItfTable.Add(intfRelation);
                    }
                }
            }

            // Redirected merged devices are removed before the new ones are added, and ItfTable is
            // refreshed last.
            this.DataManager.RemoveDevices(mergedDevices);
            this.DataManager.AddDevices(duplicatedControllers);
            this.DataManager.ItfTable.Update();
        }

        private void UpdateDuplicatedInterfaces()
        {
            // ghostPorts and removePorts are built anew for each entry, so each ChangePorts call
            // gets only the ports gathered for that entry.
            List<Dorroro.Scanner.DataStructures.ItfTableEntry> entries = this.DataManager.ItfTable.Entries.ToList();

            // Applies the UpdatePorts rule to each ItfTable link: each port of the original Device
            // is looked up on its MergedDevice; an unmatched port goes to removePorts, and a ghost
            // match goes to ghostPorts with the original port to removePorts.
            foreach (var entry in entries)
            {
                var ghostPorts = new List<Velteza.Scanner.Domain.Interfaces.IScannerPort>();
                var removePorts = new List<Velteza.Scanner.Domain.Interfaces.IScannerPort>();

                foreach (var port in entry.Device.ScannerPorts)
                {
                    Velteza.Scanner.Domain.Interfaces.IScannerPort mergedPort = entry.MergedDevice.GetPort(port);

                    if (mergedPort == null)
                    {
                        removePorts.Add(port);
                    }
                    else
                    {
                        if (mergedPort.IsGhostPort)
                        {
                            ghostPorts.Add(mergedPort);
                            removePorts.Add(port);
                        }
                    }
                }

                // The call targets the merged device, while removePorts holds ports of
                // entry.Device.
                this.DataManager.ChangePorts(entry.MergedDevice, ghostPorts, removePorts);
            }

            // After the table refresh, UpdateInterfaces runs for every controller; only
            // controllers without an ItfTable entry can have their control interface switched
            // there.
            this.DataManager.ItfTable.Update();

            foreach (var device in this.DataManager.Controllers)
            {
                this.UpdateInterfaces(device);
            }
        }

        /// <summary>
        /// Copies identity, addressing, role, state, manufacturer, IsLocal and three ImData fields;
        /// ports, interfaces and merge flags are not copied, and targetDevice.ImData must already
        /// exist. Callers set IsMerged and the control interface afterwards.
        /// </summary>
        private void CopyDeviceData(Velteza.Scanner.Domain.Interfaces.IScannerDevice sourceDevice, Velteza.Scanner.Domain.Interfaces.IScannerDevice targetDevice)
        {
            targetDevice.NameOfStation = sourceDevice.NameOfStation;
            targetDevice.DeviceID = sourceDevice.DeviceID;
            targetDevice.DeviceType = sourceDevice.DeviceType;
            targetDevice.GatewayIp = sourceDevice.GatewayIp;
            targetDevice.ChassisId = sourceDevice.ChassisId;
            targetDevice.IpAddress = sourceDevice.IpAddress;
            targetDevice.NetworkMask = sourceDevice.NetworkMask;
            targetDevice.InterfaceRole = sourceDevice.InterfaceRole;
            targetDevice.InterfaceState = sourceDevice.InterfaceState;
            targetDevice.ManufacturerID = sourceDevice.ManufacturerID;
            targetDevice.IsLocal = sourceDevice.IsLocal;
            targetDevice.ImData.SoftwareRevision = sourceDevice.ImData.SoftwareRevision;
            targetDevice.ImData.OrderID = sourceDevice.ImData.OrderID;
            targetDevice.ImData.HardwareRevision = sourceDevice.ImData.HardwareRevision;
        }

        #endregion
    }
}
