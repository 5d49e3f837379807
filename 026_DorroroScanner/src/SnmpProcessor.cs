namespace Dorroro.Scanner
{
  using System;
  using Dorroro.Utilities.SerializableCollections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using Lextm.SharpSnmpLib;
  using Lextm.SharpSnmpLib.Messaging;
  using PcapDotNet.Packets;
  using Dorroro.Scanner.DataStructures;
  using Dorroro.Scanner.Infrastructure;
  using Dorroro.Scanner.Interfaces;
  using Dorroro.Scanner.Snmp;
  using Dorroro.Scanner.Snmp.OidLists;
  using Dorroro.Scanner.Utilities.Extensions;
  using Velteza.Scanner.Domain;
  using Velteza.Scanner.Domain.Interfaces;

  /// <summary>
  /// Processes the snmp protocol.
  /// </summary>
  public class SnmpProcessor : ProcessorBase, IDisposable
  {
    /// <summary>
    /// Contains outgoing snmp requests.
    /// </summary>
    private readonly SnmpRequestTable snmpRequests;

    /// <summary>
    /// Contains outgoing the on demand snmp requests.
    /// </summary>
    private readonly SnmpRequestTable onDemandSnmpRequests;

    /// <summary>
    /// Contains incoming the on demand snmp responses.
    /// </summary>
    private readonly SnmpResponseTable onDemandSnmpResponses;

    /// <summary>
    /// Stores the temporary oid-prefix related to device.
    /// </summary>
    private readonly Dictionary<IScannerDevice, string> oidDevicePrefixes;

    /// <summary>
    /// Stores the successfully answered oid-prefix related to device.
    /// </summary>
    private readonly Dictionary<IScannerDevice, string> oidDeviceAnsweredPrefixes;

    /// <summary>
    /// Used to generate unique request-ids.
    /// </summary>
    private readonly NumberGenerator requestCounter;

    /// <summary>
    /// Used for SNMP timeout handling.
    /// </summary>
    private readonly ScannerTimer snmpTimer;

    /// <summary>
    /// The DCP processor is needed at some places to send DCP Identify messages.
    /// </summary>
    private readonly DcpProcessor dcpProcessor;

    /// <summary>
    /// The ARP processor is needed at some places to send ARP messages.
    /// </summary>
    private readonly ArpProcessor arpProcessor;
    
    /// <summary>
    /// Contains the SNMP phase.
    /// </summary>
    private SnmpPhase snmpPhase = SnmpPhase.Topology;
    
    /// <summary>
    /// Contains the current device list.
    /// </summary>
    private List<IScannerDevice> allDevices = new List<IScannerDevice>();
    /// <summary>
    /// On-demand requests for IP addresses not yet known as devices wait here. They are resolved by
    /// ARP, then DCP identify, then the DSC table, and are removed once dispatched.
    /// </summary>
    private readonly List<SnmpParameters> requestParameters;

    /// <summary>
    /// Initializes a new instance of the <see cref="SnmpProcessor"/> class.
    /// </summary>
    /// <param name="dataManager">The data manager instance.</param>
    /// <param name="settings">The settings instance.</param>
    /// <param name="scannerUtilities">The scanner utilities instance.</param>
		/// <param name="arpProcessor">The arp processor instance.</param>
		/// <param name="dcpProcessor">The dcp processor instance.</param>
    public SnmpProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities, ArpProcessor arpProcessor, DcpProcessor dcpProcessor)
      : base(dataManager, settings, scannerUtilities)
    {
      this.dcpProcessor = dcpProcessor;
      this.arpProcessor = arpProcessor;
      this.SelectedSnmpProcessor = new SnmpHybridProcessor(dataManager, settings, scannerUtilities);
      this.requestCounter = new NumberGenerator();
      this.snmpRequests = new SnmpRequestTable();
      this.onDemandSnmpResponses = new SnmpResponseTable();
      this.onDemandSnmpRequests = new SnmpRequestTable();
      this.oidDevicePrefixes = new Dictionary<IScannerDevice, string>();
      this.oidDeviceAnsweredPrefixes = new Dictionary<IScannerDevice, string>();
      this.requestParameters = new List<SnmpParameters>();
      // Elapsing ends the whole phase through SnmpFinished. Because of Reset in the response path,
      // this interval is the allowed silence since the last matched reply.
      this.snmpTimer = new ScannerTimer(3000, this.SnmpTimer_Elapsed, this.Utilities.HandleException);
    }
    
    /// <summary>
    /// Gets the selected SNMP processor instance.
    /// </summary>
    /// <value>The selected SNMP processor instance.</value>
    public ISnmpProcessor SelectedSnmpProcessor { get; private set; }

    /// <summary>
    /// Set per phase. TryGetNextOid indexes into it, so replacing it mid-walk changes the next tree
    /// for every device.
    /// </summary>
    public List<string> CurrentOidList { get; private set; }

    /// <summary>
    /// Performs controller identification.
    /// </summary>
    /// <param name="communicationFilter">Determines which devices should be included.</param>
    public void IdentifyControllers(CommunicationFilter communicationFilter)
    {
      this.IsActive = true;
      // Both prefix tables are cleared before the new phase, so availability is judged only on
      // this phase's requests.
      this.oidDevicePrefixes.Clear();
      this.oidDeviceAnsweredPrefixes.Clear();
      this.snmpPhase = SnmpPhase.Controller;
      this.SelectedSnmpProcessor.IdentifyControllers();
      this.snmpRequests.Clear();
      // The device list must be set before the scan, which iterates allDevices. HmiOnly selects
      // DataManager.Controllers.
      this.SetDeviceList(SnmpActiveDevices.HmiOnly);
      this.ScanInterfaceMacAddresses(communicationFilter);
    }

    /// <summary>
    /// Performs interface identification for all devices.
    /// </summary>
    /// <param name="communicationFilter">Determines which devices should be included.</param>
    public void IdentifyInterfaces(CommunicationFilter communicationFilter)
    {
      this.IsActive = true;
      this.oidDevicePrefixes.Clear();
      this.oidDeviceAnsweredPrefixes.Clear();
      this.snmpPhase = SnmpPhase.Interfaces;
      this.snmpRequests.Clear();
      this.SetDeviceList(SnmpActiveDevices.All);
      this.ScanInterfaceMacAddresses(communicationFilter);
    }

    /// <summary>
    /// Starts the MAC address scan
    /// </summary>
    /// <param name="communicationFilter">Determines which devices shoud be included.</param>
    private void ScanInterfaceMacAddresses(CommunicationFilter communicationFilter)
    {
      // Interface and controller identification walk the same OID list. They differ only in phase
      // and device set.
      this.CurrentOidList = this.SelectedSnmpProcessor.OidControllersList;
      foreach (IScannerDevice device in this.allDevices)
      {
        // Skipped devices get no prefix, so SnmpFinished neither marks them unavailable nor
        // updates their ports.
        if (!communicationFilter(device) 
          || !device.IsSnmpAvailable 
          || device.InterfaceState.HasFlag(ScannerInterfaceState.Detained) 
          || !device.IsCommunicationPossible() 
          || this.IsStep7Pc(device))
        {
          continue;
        }

        string currentOid = this.CurrentOidList.First();
        // The prefix must be set before sending, because the reply is matched to its tree through
        // oidDevicePrefixes.
        this.oidDevicePrefixes[device] = currentOid;
        this.SendSnmpRequest(currentOid, device);
      }

      // Nothing is queued if no device qualified or the own MAC is empty. Finishing at once still
      // notifies the caller. Devices that got a prefix without a request are then marked
      // unavailable.
      if (this.snmpRequests.Any())
      {
        this.snmpTimer.Start();
      }
      else
      {
        this.SnmpFinished();
      }
    }
    
    /// <summary>
    /// Performs device topology identification.
    /// </summary>
    /// <param name="communicationFilter">Determines which devices should be included.</param>
    /// <param name="activeDevices">Determines which devices will be included by name.</param>
    public void ReadTopology(CommunicationFilter communicationFilter, SnmpActiveDevices activeDevices)
    {
      this.IsActive = true;
      this.oidDevicePrefixes.Clear();
      this.oidDeviceAnsweredPrefixes.Clear();
      this.snmpPhase = SnmpPhase.Topology;
      this.SelectedSnmpProcessor.ReadTopology();
      this.snmpRequests.Clear();
      this.SetDeviceList(activeDevices);
      this.CurrentOidList = this.SelectedSnmpProcessor.OidWirelessTopologyList;
      foreach (IScannerDevice device in this.allDevices)
      {
        if (!communicationFilter(device)
            || !device.IsSnmpAvailable
            || device.InterfaceState.HasFlag(ScannerInterfaceState.Detained)
            || !device.IsCommunicationPossible()
            || this.IsStep7Pc(device))
        {
          continue;
        }

        if (!this.Settings.IsHybridModeActive || !this.DataManager.PdRealDataDict.ContainsKey(device))
        {
          string currentOid = this.CurrentOidList.First();
          this.oidDevicePrefixes[device] = currentOid;
          this.SendSnmpRequest(currentOid, device);
        }
        else
        {
          // In hybrid mode, devices with PdRealData start from this fixed OID instead of the first
          // list entry. TryGetNextOid then picks the following tree as described there.
          string currentOid = "1.2.840.10036.1.1.1.9";
          this.oidDevicePrefixes[device] = currentOid;
          this.SendSnmpRequest(currentOid, device);
        }
      }

      if (this.snmpRequests.Any())
      {
        this.snmpTimer.Start();
      }
      else
      {
        this.SnmpFinished();
      }
    }

    /// <summary>
    /// Performs device detail identification.
    /// </summary>
    /// <param name="communicationFilter">Determines which devices should be included.</param>
    /// <param name="activeDevices">Determines which devices will be included by name.</param>
    public void ReadDetails(CommunicationFilter communicationFilter, SnmpActiveDevices activeDevices)
    {
      this.IsActive = true;
      this.oidDevicePrefixes.Clear();
      this.oidDeviceAnsweredPrefixes.Clear();
      this.snmpRequests.Clear();
      this.snmpPhase = SnmpPhase.Details;
      this.SetDeviceList(activeDevices);
      this.CurrentOidList = this.SelectedSnmpProcessor.OidDetailsList;
      
      foreach (IScannerDevice device in this.allDevices)
      {
        if (!communicationFilter(device) 
          || !device.IsSnmpAvailable
          || device.InterfaceState.HasFlag(ScannerInterfaceState.Detained) 
          || !device.IsCommunicationPossible() 
          || device.IsStep7Pc())
        {
          continue;
        }

        // OidDetailsList needs at least three entries. The later assignment wins, so [0] overrides
        // [1] for controller-capable devices when ScanIpForwarding is set. Starting at [2] means
        // TryGetNextOid never visits [0] or [1] for that device.
        string currentOid = this.CurrentOidList[2];
        if (this.DataManager.PdRealDataDict.ContainsKey(device))
        {
          // Request PdDevData instead of normal details
          currentOid = this.CurrentOidList[1];
        }

        if ((device.InterfaceRole.CanBeController()) && this.Settings.ScanIpForwarding)
        {
          currentOid = this.CurrentOidList[0];
        }

        this.oidDevicePrefixes[device] = currentOid;
        this.SendSnmpRequest(currentOid, device);
      }

      if (this.snmpRequests.Any())
      {
        this.snmpTimer.Start();
      }
      else
      {
        this.SnmpFinished();
      }
    }

    /// <summary>
    /// Performs wireless detail identification.
    /// </summary>
    /// <param name="communicationFilter">Determines which devices should be included.</param>
    /// <param name="activeDevices">Determines which devices will be included by name.</param>
    public void ReadWirelessDetails(CommunicationFilter communicationFilter, SnmpActiveDevices activeDevices)
    {
      this.IsActive = true;
      this.oidDevicePrefixes.Clear();
      this.snmpRequests.Clear();
      this.snmpPhase = SnmpPhase.Wireless;
      this.SetDeviceList(activeDevices);
      this.CurrentOidList = this.SelectedSnmpProcessor.OidWirelessDetailsList;
      foreach (IScannerDevice device in this.allDevices)
      {
        if (!communicationFilter(device) 
          || device.InterfaceState.HasFlag(ScannerInterfaceState.Detained) 
          || !device.IsCommunicationPossible() 
          || device.IsStep7Pc())
        {
          continue;
        }

        // Must run before the OID is taken, so the device's wireless entries match the configured
        // list.
        this.UpdateDeviceOidList(device);
        string currentOid = this.CurrentOidList.First();
        this.oidDevicePrefixes[device] = currentOid;
        this.SendSnmpRequest(currentOid, device);
      }

      if (this.snmpRequests.Any())
      {
        this.snmpTimer.Start();
      }
      else
      {
        this.SnmpFinished();
      }
    }

    /// <summary>
    /// Updates the device oid list.
    /// </summary>
    /// <param name="device">The device which contains the wireless entries which should be updated.</param>
    private void UpdateDeviceOidList(IScannerDevice device)
    {
      foreach (var entry in device.ScannerWirelessData.ScannerWirelessEntries)
      {
        // Entries whose OID is not in CurrentOidList are dropped from the device.
        if (string.IsNullOrEmpty(this.CurrentOidList.FirstOrDefault(p => p == entry.Oid)))
        {
          device.ScannerWirelessData.RemoveWirelessData(entry);
        }
      }

      // One entry per configured OID. Existing entries keep their data and only get the name
      // refreshed, so no OID appears twice.
      foreach (OidEntry currentOid in this.Settings.OidList.Oids)
      {
        IScannerWirelessDataEntry wirelessDataEntry = device.ScannerWirelessData.ScannerWirelessEntries.FirstOrDefault(p => p.Oid == currentOid.Oid);

        if (wirelessDataEntry == null)
        {
          wirelessDataEntry = this.DataManager.DomainFactory.CreateWirelessDataEntry();
          wirelessDataEntry.Oid = currentOid.Oid;
          device.ScannerWirelessData.AddWirelessData(wirelessDataEntry);
        }

        wirelessDataEntry.Name = currentOid.Name;
      }
    }

    /// <summary>
    /// Processes a snmp packet.
    /// </summary>
    /// <param name="packet">The packet instance.</param>
    public void ProcessSnmpResponse(Packet packet)
    {
      // check if packet is from our requests
      string sourceMac = packet.SourceMacAddress();
      string sourceIpAddress = packet.SourceIpAddress();
      IScannerDevice selectedDevice = null;
      // Frames sent from our own MAC address are ignored.
      if (sourceMac != this.DataManager.MacAddress)
      {
        // Devices behind one routing gateway share its MAC, so the IP address is needed to tell
        // them apart.
        selectedDevice = this.allDevices.FirstOrDefault(p => p.RoutingGatewayMac == sourceMac && p.IpAddress == sourceIpAddress);

        ISnmpMessage snmpMessage = packet.SnmpMessage();
        if (selectedDevice != null && snmpMessage != null)
        {
          this.ProcessOnDemandSnmpResponse(selectedDevice, packet, snmpMessage);

          // On-demand replies are handled in any state. The cyclic walk continues only while a
          // phase is active.
          if (this.IsActive)
          {
            this.ProcessCyclicSnmpResponse(selectedDevice, snmpMessage);
          }
        }
      }
    }

    /// <summary>
    /// A known device is queried directly. An unknown address is queued and resolved first, so the
    /// request goes out only after the ARP and DCP round trips.
    /// </summary>
    public void GetNext(string ipAddress, string oidPrefix, SnmpCallback callback)
    {
      IScannerDevice device = this.DataManager.Devices.ToList().FirstOrDefault(p => p.IpAddress == ipAddress);
      if (device != null)
      {
        this.GetNext(device, oidPrefix, callback);
        return;
      }

      SnmpParameters parameters = new SnmpParameters(ipAddress, oidPrefix, callback, SnmpOperation.GetNext);
      this.requestParameters.Add(parameters);

      FrameCallback arpCallback = this.ArpCallback;
      this.arpProcessor.SendOnDemandArpRequest(ipAddress, arpCallback);
    }

    /// <summary>
    /// The ARP reply supplies the MAC that the DCP identify is sent to.
    /// </summary>
    private void ArpCallback(ScannerResponse scannerResponse)
    {
      string senderHarwareMacAddress = scannerResponse.ResponsePacket.ArpDatagram().SenderHardwareMacAddress.ToString();

      DcpCallback dcpCallback = this.DcpCallback;
      this.dcpProcessor.SendDcpIdentifyAllRequest(senderHarwareMacAddress, DeviceParamsTypes.All, dcpCallback);
    }

    private void DcpCallback(IScannerDevice device, DcpErrors error)
    {
      if (device != null)
      {
        DscTableEntry entry;
        if (this.DataManager.DscTable.TryGetIpAddress(device, out entry))
        {
          this.GetSnmpResponse(device);
        }
        else
        {
          // There is no DSC source IP yet, so the DSC table is updated first. Sending resumes from
          // the timer callback.
          TaskCallback updateDscTimerCallback = this.UpdateDscTimerCallback;
          this.arpProcessor.UpdateDscTable(device.IpAddress, updateDscTimerCallback);
        }
      }
    }

    private void UpdateDscTimerCallback()
    {
      // The callback names no device, so all devices are checked. Devices without queued
      // parameters are left untouched.
      foreach (IScannerDevice device in this.DataManager.Devices)
      {
        DscTableEntry entry;
        if (this.DataManager.DscTable.TryGetIpAddress(device, out entry))
        {
          this.GetSnmpResponse(device);
        }
      }
    }

    private void GetSnmpResponse(IScannerDevice device)
    {
      // Only the first queued request per IP is taken. It is removed before sending, so it goes
      // out once. A second request for the same IP waits for a later callback.
      SnmpParameters parameters = this.requestParameters.FirstOrDefault(p => p.IpAddress == device.IpAddress);
      if (parameters != null)
      {
        this.requestParameters.Remove(parameters);

        if (parameters.Operation == SnmpOperation.GetNext)
        {
          this.GetNext(device, parameters.OidRequest, parameters.Callback);
        }
        else
        {
          this.GetNextSubTree(device, parameters.OidRequest, parameters.Callback);
        }
      }
    }

    public void GetNext(IScannerDevice device, string oidPrefix, SnmpCallback callback)
    {
      SnmpRequestTableEntry entry;
      // While any on-demand request with this prefix is outstanding, a new call with the same
      // prefix sends nothing.
      if (!this.onDemandSnmpRequests.TryGetEntryByOid(oidPrefix, out entry))
      {
        this.SendOnDemandSnmpRequest(oidPrefix, oidPrefix, device, callback, false);
      }
    }

    public void GetNextSubTree(string ipAddress, string oidPrefix, SnmpCallback callback)
    {
      IScannerDevice device = this.DataManager.Devices.ToList().FirstOrDefault(p => p.IpAddress == ipAddress);
      if (device != null)
      {
        this.GetNextSubTree(device, oidPrefix, callback);
        return;
      }

      SnmpParameters parameters = new SnmpParameters(ipAddress, oidPrefix, callback, SnmpOperation.GetSubtree);
      this.requestParameters.Add(parameters);
      
      FrameCallback arpCallback = this.ArpCallback;
      this.arpProcessor.SendOnDemandArpRequest(ipAddress, arpCallback);
    }

    public void GetNextSubTree(IScannerDevice device, string oidPrefix, SnmpCallback callback)
    {
      SnmpRequestTableEntry entry;
      if (!this.onDemandSnmpRequests.TryGetEntryByOid(oidPrefix, out entry))
      {
        this.SendOnDemandSnmpRequest(oidPrefix, oidPrefix, device, callback, true);
      }
    }

    /// <summary>
    /// Processes a cyclic snmp response packet.
    /// </summary>
    /// <param name="device">The selected device (which responded).</param>
    /// <param name="response">A snmp message instance.</param>
    private void ProcessCyclicSnmpResponse(IScannerDevice device, ISnmpMessage response)
    {
      string prefix;
      // The answered prefix is recorded before the request id is checked. SnmpFinished compares it
      // with the current prefix to judge availability, so any reply inside the current tree keeps
      // the device available.
      if (this.oidDevicePrefixes.TryGetValue(device, out prefix))
      {
        // handle if there was no answer yet
        this.oidDeviceAnsweredPrefixes[device] = prefix;

        string oidResponse = response.Scope.Pdu.Variables.First().Id.ToString();
        SnmpRequestTableEntry entry;
        if (this.snmpRequests.TryGetSnmpEntry(response.Scope.Pdu.RequestId.ToInt32(), out entry))
        {
          // Reset on every matched reply from any device, so the timer measures silence across the
          // whole phase, not per device.
          this.snmpTimer.Reset();
          this.snmpRequests.Remove(entry);

          // The reply is treated as data only when the OID advanced past the requested one. A
          // reply that repeats the requested OID carries no new row.
          if (oidResponse.ValidateSnmpOid(prefix) || prefix.ValidateSnmpOidTable(oidResponse))
          {
            if (oidResponse != entry.RequestMessage.Scope.Pdu.Variables[0].Id.ToString())
            {
              // we got data - process
              this.SelectedSnmpProcessor.ProcessDeviceData(device, prefix, response);
            }
          }

          // The walk stays in the current tree only when the reply is inside the prefix and
          // advanced. Otherwise it moves to the next tree in CurrentOidList.
          if (oidResponse.ValidateSnmpOid(prefix) && (oidResponse != entry.RequestMessage.Scope.Pdu.Variables[0].Id.ToString()))
          {
            // go on with scan in current tree
            this.SendSnmpRequest(oidResponse, device);
            return;
          }

          string nextOid;
          if (this.TryGetNextOid(device, prefix, out nextOid))
          {
            // go on with scan in next tree
            this.SendSnmpRequest(nextOid, device);
          }
          else
          {
            // The last tree is done for this device, so it leaves the pending set. The phase ends
            // when no devices remain pending.
            this.SelectedSnmpProcessor.UpdateDevicePorts(device, this.snmpPhase);
            this.CheckCyclicState(device);
          }

        }
      }
    }

    /// <summary>
    /// Processes an on demand snmp response message.
    /// </summary>
    /// <param name="selectedDevice">The device which responded.</param>
    /// <param name="packet">The packet instance.</param>
    /// <param name="response">The snmp response message.</param>
    private void ProcessOnDemandSnmpResponse(IScannerDevice selectedDevice, Packet packet, ISnmpMessage response)
    {
      IScannerDevice device = selectedDevice;
      Variable variableBinding = response.Scope.Pdu.Variables.FirstOrDefault();
      string sourceMac = packet.SourceMacAddress().ToLower(CultureInfo.InvariantCulture);

      if (variableBinding != null)
      {
        string oidResponse = variableBinding.Id.ToString();

        SnmpRequestTableEntry entry;
        if (this.onDemandSnmpRequests.TryGetSnmpEntry(response.Scope.Pdu.RequestId.ToInt32(), out entry))
        {
          // The device is looked up again by source MAC alone among all devices. If none matches,
          // the reply is still stored but no callback runs.
          device = this.DataManager.Devices.FirstOrDefault(p => p.RoutingGatewayMac == sourceMac);
          
          // Stopped first so the entry cannot time out while its reply is being processed.
          entry.StopTimer();

          // A subtree walk continues only while the returned OID still begins with the prefix.
          // With prefix 1.3.6.1.2.1.1, a reply of 1.3.6.1.2.1.1.5.0 triggers the next request from
          // that OID. A reply of 1.3.6.1.2.1.2.1.0 ends the walk.
          if (oidResponse.StartsWith(entry.OidPrefix) && entry.IsSubtree)
          {
            this.ProcessOnDemandData(packet, entry.OidPrefix, response);
            // The follow-up entry is added before the old one is removed, so the prefix never
            // leaves onDemandSnmpRequests mid-walk. Repeated GetNext or GetNextSubTree calls for
            // it stay blocked until the walk ends.
            this.SendOnDemandSnmpRequest(oidResponse, entry.OidPrefix, device, entry.Callback, true);
            this.onDemandSnmpRequests.Remove(entry);
          }
          else
          {
            // A single GetNext stores its one reply regardless of prefix. A subtree walk does not
            // store the reply that left the tree.
            if (!entry.IsSubtree)
            {
              this.ProcessOnDemandData(packet, entry.OidPrefix, response);
            }

            this.onDemandSnmpRequests.Remove(entry);
            if (device != null)
            {
              this.OnDemandSnmpResponseCallback(device.RoutingGatewayMac, entry);
            }
          }
        }
      }
    }

    /// <summary>
    /// Executes callback for one on demand snmp object.
    /// </summary>
    /// <param name="mac">The mac address of the device which responded.</param>
    /// <param name="onDemandRequest">The on demand request object instance.</param>
    private void OnDemandSnmpResponseCallback(string mac, SnmpRequestTableEntry onDemandRequest)
    {
      List<SnmpResponseTableEntry> entries;
      if (this.onDemandSnmpResponses.TryGetEntriesByOidAndMac(mac, onDemandRequest.OidPrefix, out entries))
      {
        string ipAddress = onDemandRequest.RequestPacket.Ethernet.IpV4.Destination.ToString();
        foreach (Variable variable in entries.SelectMany(p => p.ResponseMessage.Scope.Pdu.Variables))
        {
          onDemandRequest.Callback(ipAddress, variable.Id.ToString(), variable.Data.ToString());
        }
      }
    }

    /// <summary>
    /// Processes an on demand snmp response.
    /// </summary>
    /// <param name="packet">The packet instance.</param>
    /// <param name="oidPrefix">The related oid prefix instance.</param>
    /// <param name="responseMessage">The snmp response instance.</param>
    private void ProcessOnDemandData(Packet packet, string oidPrefix, ISnmpMessage responseMessage)
    {
      SnmpResponseTableEntry entry = new SnmpResponseTableEntry(packet, responseMessage, oidPrefix);
      this.onDemandSnmpResponses.Add(entry);
    }

    public void DiscardOnDemandCallback(SnmpCallback frameCallback)
    {
      SnmpRequestTableEntry entry;
      if (this.onDemandSnmpRequests.TryGetCallbackEntry(frameCallback, out entry))
      {
        this.onDemandSnmpRequests.Remove(entry);
      }
    }

    /// <summary>
    /// Restarts the entire processing.
    /// </summary>
    public void Refresh()
    {
      // The timer is stopped before clearing, so an elapse cannot act on emptied tables.
      this.snmpTimer.Stop();
      this.snmpRequests.Clear();
      this.oidDevicePrefixes.Clear();
      this.oidDeviceAnsweredPrefixes.Clear();
      this.SelectedSnmpProcessor.Refresh();
      this.allDevices.Clear();
    }
    
    /// <summary>
    /// Checks if all devices are communicating to each other.
    /// </summary>
    /// <param name="device">The device which has been handled.</param>
    private void CheckCyclicState(IScannerDevice device)
    {
      this.oidDevicePrefixes.Remove(device);

      // When the last pending device finishes, the timer is stopped so SnmpFinished does not run
      // again for this phase.
      if (this.oidDevicePrefixes.Count == 0)
      {
        this.SelectedSnmpProcessor.ResolveDuplicatedDevices(this.snmpPhase);
        this.snmpTimer.Stop();
        this.NotifyCommunicationFinished();
      }
    }
    
    /// <summary>
    /// Tries to get the next oid.
    /// </summary>
    /// <param name="device">The related device.</param>
    /// <param name="currentOid">The currently used oid.</param>
    /// <param name="nextOid">The next oid.</param>
    /// <returns>True if there are further oids available; otherwise false.</returns>
    private bool TryGetNextOid(IScannerDevice device, string currentOid, out string nextOid)
    {
      bool success = false;
      nextOid = string.Empty;

      // If currentOid is not in the list, IndexOf returns -1, giving index 0, so the walk restarts
      // at the first entry. Example: the fixed hybrid-topology OID, if absent from the list, is
      // followed by CurrentOidList[0].
      int index = this.CurrentOidList.IndexOf(currentOid) + 1;
      if (index < this.CurrentOidList.Count)
      {
        success = true;
        nextOid = this.CurrentOidList[index];
        // The prefix is moved forward here so later replies and SnmpFinished compare against the
        // new tree.
        this.oidDevicePrefixes[device] = nextOid;
      }

      return success;
    }
    
    /// <summary>
    /// Sends an on demand snmp request.
    /// </summary>
    /// <param name="oid">The oid which should be called.</param>
    /// <param name="oidPrefix">The oid which is used as prefix for later identification.</param>
    /// <param name="device">The desired receiver.</param>
    /// <param name="callback">The to use callback.</param>
    /// <param name="isSubTree">If true the request is send directly again for the next oid.</param>
    private void SendOnDemandSnmpRequest(string oid, string oidPrefix, IScannerDevice device, SnmpCallback callback, bool isSubTree)
    {
      // The unchecked cast lets an id above int.MaxValue wrap to a negative int instead of
      // throwing. Replies are matched back through RequestId.ToInt32(). Requests use SNMPv1 with
      // community "public".
      GetNextRequestMessage message = new GetNextRequestMessage(unchecked((int)this.requestCounter.NextId), VersionCode.V1, new OctetString("public"), new List<Variable> { new Variable(new ObjectIdentifier(oid)) });

      string ipAddress = this.GetDscIpAddress(device);
      string sourceMac = this.DataManager.MacAddress;
      // Without our own MAC address nothing is sent and no entry is added, so no timeout or
      // callback follows.
      if (!string.IsNullOrEmpty(sourceMac))
      {
        Packet packet = this.BuildSnmpPacket(sourceMac, ipAddress, device.RoutingGatewayMac, device.IpAddress, message);

        SnmpRequestTableEntry entry = new SnmpRequestTableEntry(packet, message, callback, oidPrefix, isSubTree, this.Utilities.HandleException);
        entry.TimerElapsed += this.Entry_TimerElapsed;

        this.onDemandSnmpRequests.Add(entry);
        // On-demand requests use the above-normal buffer and so are sent ahead of the cyclic walk.
        this.Utilities.Communication.AboveNormalBuffer.Enqueue(packet);
      }
    }
    
    /// <summary>
    /// Will be called when the time interval elapsed.
    /// </summary>
    /// <param name="sender">The sending object instance.</param>
    /// <param name="e">The event arguments.</param>
    private void Entry_TimerElapsed(object sender, EventArgs e)
    {
      SnmpRequestTableEntry entry = sender as SnmpRequestTableEntry;
      if (sender != null)
      {
        entry.TimerElapsed -= this.Entry_TimerElapsed;
        // There is no reply to take a MAC from, so the destination of the request packet is used.
        string destinationMac = entry.RequestPacket.Ethernet.Destination.ToString();
        this.onDemandSnmpRequests.Remove(entry);

        this.OnDemandSnmpResponseCallback(destinationMac, entry);
      }
    }
    
    /// <summary>
    /// Sends an snmp request.
    /// </summary>
    /// <param name="oid">The oid which should be called.</param>
    /// <param name="device">The desired receiver.</param>
    private void SendSnmpRequest(string oid, IScannerDevice device)
    {
      GetNextRequestMessage message = new GetNextRequestMessage(unchecked((int)this.requestCounter.NextId), VersionCode.V1, new OctetString("public"), new List<Variable> { new Variable(new ObjectIdentifier(oid)) });
      
      string ipAddress = this.GetDscIpAddress(device);
      string sourceMac = this.DataManager.MacAddress;
      if (!string.IsNullOrEmpty(sourceMac))
      {
        Packet packet = this.BuildSnmpPacket(sourceMac, ipAddress, device.RoutingGatewayMac, device.IpAddress, message);
        SnmpRequestTableEntry entry = new SnmpRequestTableEntry(packet, message, this.Utilities.HandleException);
        this.snmpRequests.Add(entry);
        this.Utilities.Communication.NormalBuffer.Enqueue(packet);
      }
    }

    /// <summary>
    /// Builds an snmp packet.
    /// </summary>
    /// <param name="sourceMac">The source mac address.</param>
    /// <param name="sourceIp">The source ip address.</param>
    /// <param name="destinationMac">The destination mac address.</param>
    /// <param name="destinationIp">The destination ip address.</param>
    /// <param name="message">The send request message instance.</param>
    /// <returns>The built packet.</returns>
    private Packet BuildSnmpPacket(string sourceMac, string sourceIp, string destinationMac, string destinationIp, GetNextRequestMessage message)
    {
      var ethLayer = LayerBuilder.BuildEthernetLayer(sourceMac, destinationMac);
      var ipV4Layer = LayerBuilder.BuildIpV4Layer(sourceIp, destinationIp);
      // Source and destination port are both 161.
      var udpLayer = LayerBuilder.BuildUdpLayer(161, 161);
      var message1Layer = LayerBuilder.BuildPayloadLayer(message.ToBytes());
      var builder = new PcapDotNet.Packets.PacketBuilder(ethLayer, ipV4Layer, udpLayer, message1Layer);
      return builder.Build(DateTime.Now);
    }

    /// <summary>
    /// Sets the desired device list if the protocol requires it.
    /// </summary>
    /// <param name="activeDevices">The device selection desired by the protocol.</param>
    private void SetDeviceList(SnmpActiveDevices activeDevices)
    {
      List<IScannerDevice> deviceList = new List<IScannerDevice>();

      switch (activeDevices)
      {
        case SnmpActiveDevices.HmiOnly:
          deviceList = this.DataManager.Controllers.ToList();
          break;
        case SnmpActiveDevices.InterfaceControllers:
          deviceList = this.DataManager.ItfTable.FindMergedDevices().Select(p => p.MergedDevice).ToList();
          break;
        case SnmpActiveDevices.ControllersOnly:
          // Except also removes duplicates within the device list.
          deviceList = this.DataManager.Devices.ToList().Except(this.DataManager.Controllers.ToList()).ToList();
          break;
        default:
          // The default case takes all devices that are not controllers, plus merged interface
          // devices.
          IEnumerable<IScannerDevice> interfaceControllers = this.DataManager.ItfTable.FindMergedDevices().Select(p => p.MergedDevice);
          deviceList = this.DataManager.Devices.ToList().Except(this.DataManager.Controllers.ToList()).ToList();
          deviceList.AddRange(interfaceControllers);
          break;
      }

      this.allDevices = deviceList;
    }

    /// <summary>
    /// Will be called if the time interval elapsed. It is used to identify
    /// which device isn't communicating.
    /// </summary>
    public void SnmpTimer_Elapsed()
    {
      // Ends the phase for all pending devices at once.
      this.SnmpFinished();
    }

    /// <summary>
    /// Terminates the snmp communication procedure.
    /// </summary>
    private void SnmpFinished()
    {
      this.snmpTimer.Stop();
      foreach (IScannerDevice device in this.oidDevicePrefixes.Keys.ToList())
      {
        string value;
        // A device counts as unavailable if it never answered in this phase, or if its last answer
        // was for an earlier tree. Example: it answered in tree A, moved on to tree B, then went
        // silent. The two prefixes differ, so it is marked unavailable.
        if (!this.oidDeviceAnsweredPrefixes.TryGetValue(device, out value) || value != this.oidDevicePrefixes[device])
        {
          device.IsSnmpAvailable = false;
        }

        // Ports are updated for every pending device, including those just marked unavailable.
        this.SelectedSnmpProcessor.UpdateDevicePorts(device, this.snmpPhase);
      }

      this.SelectedSnmpProcessor.ResolveDuplicatedDevices(this.snmpPhase);
      this.NotifyCommunicationFinished();
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The injected DCP and ARP processors are disposed here as well, so this instance owns
        // their lifetime.
        this.snmpTimer?.Dispose();
        this.dcpProcessor?.Dispose();
        this.arpProcessor?.Dispose();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
