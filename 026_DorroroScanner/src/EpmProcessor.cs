namespace Dorroro.Scanner
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Utilities.Extensions;
  using Infrastructure;
  using PcapDotNet.Packets;
  using PcapDotNet.Packets.Epm;
  using PcapDotNet.Packets.Rpc;
  using Velteza.Scanner.Domain;
  using Velteza.Scanner.Domain.Interfaces;
  using DataStructures;

  /// <summary>
  /// Processes the endpoint mapper (epm).
  /// </summary>
  public class EpmProcessor : ProcessorBase, IDisposable
  {
    /// <summary>
    /// Contains the arp processor.
    /// </summary>
    private readonly ArpProcessor arpProcessor;

    /// <summary>
    /// Contains a table of cyclic requests.
    /// </summary>
    private readonly RequestTable cyclicRequests;

    /// <summary>
    /// Contains a table of on demand requests.
    /// </summary>
    private readonly RequestTable onDemandRequests;

    /// <summary>
    /// Contains the timer to observe epm reply.
    /// </summary>
    private readonly ScannerTimer epmTimer;

    /// <summary>
    /// Contains the empty handle for epm request.
    /// </summary>
    private readonly byte[] emptyHandle;

    /// <summary>
    /// Contains the epm for dac parameters.
    /// </summary>
    private readonly List<EpmParameters> epmParameters;

    /// <summary>
    /// Contains the order number.
    /// </summary>
    private string orderNumber = string.Empty;

    /// <summary>
    /// Contains the hardware version.
    /// </summary>
    private string hardwareVersion = string.Empty;

    /// <summary>
    /// Contains the software version.
    /// </summary>
    private string softwareVersion = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="EpmProcessor"/> class.
    /// </summary>
    /// <param name="dataManager">The data manager.</param>
    /// <param name="settings">The settings.</param>
    /// <param name="scannerUtilities">The utilities.</param>
    /// <param name="arpProcessor">The arp processor.</param>
    public EpmProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities, ArpProcessor arpProcessor)
      : base(dataManager, settings, scannerUtilities)
    {
      this.cyclicRequests = new RequestTable();
      this.onDemandRequests = new RequestTable();
      this.arpProcessor = arpProcessor;
      this.epmParameters = new List<EpmParameters>();

      // Twenty zero bytes form the handle that starts a fresh lookup. Replies returning it are
      // compared against this array.
      var helperList = new List<byte>();
      for (var i = 0; i < 20; i++)
      {
        helperList.Add(0x00);
      }

      this.emptyHandle = helperList.ToArray();
      // Ends a round 3000 ms after the last send or reply if requests remain unanswered.
      this.epmTimer = new ScannerTimer(3000, this.EpmTimer_Elapsed, this.Utilities.HandleException);
    }

    /// <summary>
    /// Sends the epm lookUpRequest.
    /// </summary>
    /// <param name="communicationFilter">A filter to send requests for specified devices.</param>
    public void SendLookupRequests(CommunicationFilter communicationFilter)
    {
      this.cyclicRequests.Clear();

      foreach (var device in this.DataManager.Devices.ToList())
      {
        if (!communicationFilter(device))
        {
          continue;
        }

        if (device.InterfaceRole.IsHandledLikeController() && !this.Settings.SendEpmToControllers)
        {
          continue;
        }

        if (!device.IsCommunicationPossible() || device.IsStep7Pc() || this.DataManager.EpmUnsupported.Contains(device))
        {
          continue;
        }

        var destinationIpAddress = this.GetDscIpAddress(device);
        var sourceMacAddress = this.DataManager.MacAddress;
        var lookupHandle = this.emptyHandle;
        if (string.IsNullOrEmpty(sourceMacAddress) || string.IsNullOrEmpty(destinationIpAddress))
        {
          continue;
        }

        // Devices with a confirmed entry are skipped, but temporary default entries from
        // AddDefaultEntries are queried again.
        if (this.DataManager.EpmTable.TryGetEntry(device, out var tableEntry) && tableEntry.IsTemporary == false)
        {
          continue;
        }

        // Send epm lookup request
        this.SendLookupRequest(sourceMacAddress, device.RoutingGatewayMac, destinationIpAddress, device.IpAddress, lookupHandle, Endianity.Small);

        // Only a temporary default entry reaches here. Clearing the flag means later rounds skip
        // this device even if no reply ever arrives.
        if (tableEntry != null)
        {
          tableEntry.IsTemporary = false;
        }
      }

      // Started even when nothing was sent, so the round still finishes through the timer.
      this.epmTimer.Start();
    }

    /// <summary>
    /// Marks the request as on demand and sends the epm look up request.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <param name="frameCallback">The frame callback.</param>
    public void SendOnDemandLookupRequest(IScannerDevice device, FrameCallback frameCallback)
    {
      // Outstanding on-demand requests are dropped, so their callbacks will not fire.
      this.onDemandRequests.Clear();

      if (device.InterfaceRole.IsHandledLikeController() && !this.Settings.SendEpmToControllers)
      {
        return;
      }

      if (!device.IsCommunicationPossible() || device.IsStep7Pc() || this.DataManager.EpmUnsupported.Contains(device))
      {
        return;
      }

      // Without a resolved DSC address the request is parked until the arp processor refreshes the
      // table and calls UpdateDscTimerCallback.
      if (this.DataManager.DscTable.TryGetIpAddress(device, out _))
      {
        this.SendLookupRequest(device, frameCallback);
      }
      else
      {
        var parameter = new EpmParameters(device, frameCallback);
        this.epmParameters.Add(parameter);
        TaskCallback taskCallback = this.UpdateDscTimerCallback;
        this.arpProcessor.UpdateDscTable(device.IpAddress, taskCallback);
      }
    }

    /// <summary>
    /// Update dsc timer callback
    /// </summary>
    private void UpdateDscTimerCallback()
    {
      // Iterate over a copy because entries are removed inside the loop. Devices still unresolved
      // are dropped without invoking their callback.
      foreach (var device in this.epmParameters.ToList())
      {
        this.epmParameters.Remove(device);
        if (this.DataManager.DscTable.TryGetIpAddress(device.Device, out _))
        {
          this.SendLookupRequest(device.Device, device.Callback);
        }
      }
    }

    /// <summary>
    /// Looks up epm look up request.
    /// </summary>
    /// <param name="device">The device to send the epm lookup to.</param>
    /// <param name="frameCallback">The callback to be invoked.</param>
    private void SendLookupRequest(IScannerDevice device, FrameCallback frameCallback)
    {
      var destinationIpAddress = this.GetDscIpAddress(device);
      var sourceMacAddress = this.DataManager.MacAddress;
      var lookupHandle = this.emptyHandle;
      if (string.IsNullOrEmpty(sourceMacAddress) || string.IsNullOrEmpty(destinationIpAddress))
      {
        return;
      }

      // Unlike the cyclic path, any existing entry (temporary ones too) suppresses the request,
      // and the callback is then never invoked.
      if (this.DataManager.EpmTable.TryGetEntry(device, out var _))
      {
        return;
      }

      this.SendOnDemandLookupRequest(sourceMacAddress, device.RoutingGatewayMac, destinationIpAddress, device.IpAddress, lookupHandle, frameCallback, Endianity.Small);
    }

    /// <summary>
    /// Processes the epm look up response.
    /// </summary>
    /// <param name="packet">The packet.</param>
    public void ProcessEpmResponse(Packet packet)
    {
      var rpcRequest = packet.RpcDatagram();
      if (!(rpcRequest.Epm.EpmRes is { } lookupResponse))
      {
        return;
      }

      var destinationIpAddress = packet.SourceIpAddress();

      // The reply's source must match both the device IP and its routing gateway MAC. The reply's
      // destination addresses become the source of any follow-up request.
      var device = this.DataManager.Devices.ToList().FirstOrDefault(p => p.IpAddress == destinationIpAddress && p.RoutingGatewayMac == packet.Ethernet.Source.ToString());
      if (device == null)
      {
        return;
      }

      var sourceIpAddress = packet.DestinationIpAddress();
      var sourceMacAddress = packet.Ethernet.Destination.ToString();

      // Run the UUID check before CheckEpmState: it may queue a follow-up request in
      // cyclicRequests, so removing the answered request does not empty the table and end the
      // round early.
      if (this.cyclicRequests.TryGetRpcEntry(rpcRequest.SequenceNum, out var lookupRequest))
      {
        this.CheckObjectUuid(device, lookupResponse, sourceMacAddress, sourceIpAddress, lookupRequest);
        this.CheckEpmState(lookupRequest, lookupResponse);
      }

      if (this.onDemandRequests.TryGetRpcEntry(rpcRequest.SequenceNum, out lookupRequest))
      {
        this.CheckObjectUuid(device, lookupResponse, sourceMacAddress, sourceIpAddress, lookupRequest);
        this.CheckOnDemandState(packet, device);
      }
    }

    /// <summary>
    /// Refreshes the object by stopping timers and clearing requests.
    /// </summary>
    public void Refresh()
    {
      this.epmTimer.Stop();
      this.cyclicRequests.Clear();
      this.onDemandRequests.Clear();
    }

    /// <summary>
    /// Checks the epm response with on demand state.
    /// </summary>
    /// <param name="packet">The packet to check.</param>
    /// <param name="device">The devive.</param>
    private void CheckOnDemandState(Packet packet, IScannerDevice device)
    {
      var rpcRequest = packet.RpcDatagram();
      if (!this.onDemandRequests.TryGetRpcEntry(rpcRequest.SequenceNum, out var lookupRequest))
      {
        return;
      }

      this.onDemandRequests.Remove(lookupRequest);

      // Check if there are more requests for this device
      if (this.onDemandRequests.TryGetEntryByDevice(device, out _))
      {
        return;
      }

      var frameCallback = lookupRequest.Callback;
      lookupRequest.AddResponsePacket(packet);

      frameCallback?.Invoke(lookupRequest.Response);
    }

    /// <summary>
    /// Checks the object uuid from the lookup response.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <param name="lookupResponse">The lookup response.</param>
    /// <param name="sourceMacAddress">The source mac address.</param>
    /// <param name="sourceIpAddress">The source ip address.</param>
    /// <param name="lookupRequest">The lookup request.</param>
    private void CheckObjectUuid(IScannerDevice device, EpmRes lookupResponse, string sourceMacAddress, string sourceIpAddress, RequestTableEntry lookupRequest)
    {
      var annotation = lookupResponse.Entries.FirstOrDefault();
      // A reply with no entries, or one at attempt 10 or later, ends the chain. The device is
      // marked unsupported only if it has no epm table entry yet.
      if (annotation != null && lookupRequest.RequestAttempt < 10)
      {
        // This runs before ProcessSecondEpmResponse, so the manufacturer check inside sees the ID
        // the device had before this reply updated it.
        this.UpdateImFromEpmAnnotation(device, annotation.Annotation);

        // True means the reply added or changed data, so the lookup continues with the handle the
        // device returned.
        if (this.ProcessSecondEpmResponse(lookupResponse, device, annotation))
        {
          lookupRequest.RequestAttempt++;
          if (lookupRequest.Callback == null)
          {
            this.SendLookupRequest(sourceMacAddress, device.RoutingGatewayMac, sourceIpAddress, device.IpAddress, lookupResponse.Handle, lookupResponse.Endianity, lookupRequest.RequestAttempt);
          }
          else
          {
            this.SendOnDemandLookupRequest(sourceMacAddress, device.RoutingGatewayMac, sourceIpAddress, device.IpAddress, lookupResponse.Handle, lookupRequest.Callback, lookupResponse.Endianity);
          }
        }
      }
      else
      {
        if (!this.DataManager.EpmTable.TryGetEntry(device, out _))
        {
          this.AddDeviceToUnsupported(device);
        }
      }
    }

    /// <summary>
    /// Processes the second epm response.
    /// </summary>
    /// <param name="lookupResponse">The lookup response.</param>
    /// <param name="device">The device.</param>
    /// <param name="entry">The entry.</param>
    /// <returns>True if new values are added into tableEntry, otherwise false.</returns>
    private bool ProcessSecondEpmResponse(EpmRes lookupResponse, IScannerDevice device, EpmEntry entry)
    {
      var success = true;
      // A nil object UUID leaves success true, so another request is still sent with the returned
      // handle.
      if (!"00000000-0000-0000-0000-000000000000".Equals(entry.Object.Uuid, StringComparison.OrdinalIgnoreCase))
      {
        var objectUuid = new RpcObjectUuid(entry.Object.Uuid, lookupResponse.Endianity);
        RpcObjectUuid interfaceUuid = null;
        if (entry.Floors.Any())
        {
          interfaceUuid = new RpcObjectUuid(entry.Floors[0].Uuid.Uuid, lookupResponse.Endianity);
        }

        if (this.DataManager.EpmTable.TryGetEntry(device, out var epmTableEntry))
        {
          if (interfaceUuid != null && interfaceUuid.GetRole() == 1)
          {
            // Stop the chain once the device repeats an object UUID it already reported. Only
            // interface role 1 updates an existing entry; any other role still returns true.
            success = !epmTableEntry.ObjectUuid.Equals(objectUuid);
            epmTableEntry.ObjectUuid = objectUuid;
            epmTableEntry.InterfaceUuid = interfaceUuid;
            this.UpdateDevice(device, objectUuid);
            this.FindTargetUdpPort(lookupResponse, epmTableEntry);
          }
        }
        else if (lookupResponse.Handle.SequenceEqual(this.emptyHandle))
        {
          this.AddDeviceToUnsupported(device);
          success = false;
        }
        else
        {
          // The first usable reply creates the entry. It returns true, so one more lookup is sent
          // with the device's handle.
          epmTableEntry = new EpmTableEntry(device, lookupResponse.Handle, objectUuid, interfaceUuid, lookupResponse.Endianity);
          this.UpdateDevice(device, objectUuid);
          this.FindTargetUdpPort(lookupResponse, epmTableEntry);
          this.DataManager.EpmTable.Add(epmTableEntry);
        }
      }

      return success;
    }

    /// <summary>
    /// Updates the interface/controller role, device and manufacturer id of the device.
    /// </summary>
    /// <param name="device">The device to be updated.</param>
    /// <param name="objectUuid">Information is taken from this object uuid.</param>
    private void UpdateDevice(IScannerDevice device, RpcObjectUuid objectUuid)
    {
      // Data6 needs six bytes: byte 1 is the role, bytes 2-3 the device ID and bytes 4-5 the
      // manufacturer ID, both big-endian. Example: bytes 2-5 = 01 0E 00 2A give DeviceID 0x010E
      // (270) and ManufacturerID 0x002A (42).
      if (objectUuid.Data6.Length < 6)
      {
        return;
      }

      // The role is only taken from the UUID for IP-forwarded devices.
      if (this.DataManager.IpForwardedDevices.Contains(device))
      {
        device.InterfaceRole = objectUuid.Data6[1] == 0x01 ? ScannerInterfaceRole.Centralunit : ScannerInterfaceRole.Controller;
        if (device.InterfaceRole == ScannerInterfaceRole.Controller
          && !this.DataManager.Controllers.Contains(device))
        {
          this.DataManager.Controllers.Add(device);
        }
      }

      device.DeviceID = (objectUuid.Data6[2] << 8) | objectUuid.Data6[3];
      device.ManufacturerID = (objectUuid.Data6[4] << 8) | objectUuid.Data6[5];
    }

    /// <summary>
    /// Adds the device to unsupported.
    /// </summary>
    /// <param name="device">The device.</param>
    private void AddDeviceToUnsupported(IScannerDevice device)
    {
      if (!this.DataManager.EpmUnsupported.Contains(device))
      {
        this.DataManager.EpmUnsupported.Add(device);
      }
    }

    /// <summary>
    /// Finds the target upd port.
    /// </summary>
    /// <param name="lookupResponse">The lookup response.</param>
    /// <param name="epmTableEntry">The epm table entry.</param>
    private void FindTargetUdpPort(EpmRes lookupResponse, EpmTableEntry epmTableEntry)
    {
      // Search the UDP port in epm response if there are entries in the response
      if (lookupResponse.Entries.Any())
      {
        // Only the first entry's floors are searched for a UDP port.
        var epmFloor = lookupResponse.Entries.First().Floors.FirstOrDefault(p => p.Protocol == EpmFloorProtocol.UDP);
        if (epmFloor != null)
        {
          epmTableEntry.TargetPort = epmFloor.UdpPort;
        }
      }

      // Use default profinet port 34964 if there is no response in the epm response
      if (epmTableEntry.TargetPort == 0)
      {
        epmTableEntry.TargetPort = ScannerSettings.DefaultRpcPort;
      }
    }

    /// <summary>
    /// Checks if communication may be finished or new epm look up request must be sent.
    /// </summary>
    /// <param name="lookupRequest">The lookup request.</param>
    /// <param name="lookupResponse">The lookup response.</param>
    private void CheckEpmState(RequestTableEntry lookupRequest, EpmRes lookupResponse)
    {
      this.cyclicRequests.Remove(lookupRequest);
      // The last answered request ends the round. Otherwise the 3000 ms timer restarts, so each
      // reply extends the wait.
      if (!this.cyclicRequests.Entries.Any())
      {
        this.epmTimer.Stop();
        // Default entries use the endianity of the reply that closed the round.
        this.AddDefaultEntries(lookupResponse);
        this.NotifyCommunicationFinished();
      }
      else
      {
        this.epmTimer.Reset();
      }
    }

    /// <summary>
    /// Adds the default entries into epm table.
    /// </summary>
    /// <param name="lookupResponse">The lookup response.</param>
    private void AddDefaultEntries(EpmRes lookupResponse)
    {
      // This covers every known device without an entry, not just the ones this round's filter
      // selected.
      foreach (var device in this.DataManager.Devices.ToList())
      {
        if (this.DataManager.EpmTable.TryGetEntry(device, out var _))
        {
          continue;
        }

        byte instanceIdHigh = 0x00;
        byte instanceIdLow = 0x00;
        if (this.DataManager.DeviceInstanceTable.TryGetEntry(device, out var entry))
        {
          instanceIdHigh = entry.InstanceIdHigh;
          instanceIdLow = entry.InstanceIdLow;
        }

        // The last group is instance high, instance low, device ID and manufacturer ID in hex.
        // Example: instance 00 01, DeviceID 0x010E, ManufacturerID 0x002A give
        // "dea00000-6c97-11d1-8271-0001010E002A". Without an instance table entry both instance
        // bytes are 00.
        var objectUuid = new RpcObjectUuid(
            "dea00000-6c97-11d1-8271-"
            + instanceIdHigh.ToString("X2")
            + instanceIdLow.ToString("X2")
            + device.DeviceID.ToString("X4")
            + device.ManufacturerID.ToString("X4"),
            Endianity.Small);

        var interfaceUuid = new RpcObjectUuid("dea00001-6c97-11d1-8271-00a02442df7d", Endianity.Small);

        var epmTableEntry = new EpmTableEntry(device, this.emptyHandle, objectUuid, interfaceUuid, lookupResponse.Endianity)
        {
          TargetPort = ScannerSettings.DefaultRpcPort,
          IsTemporary = true,
        };

        this.DataManager.EpmTable.Add(epmTableEntry);
      }
    }

    /// <summary>
    /// Called when the epm timer is elapsed.
    /// </summary>
    private void EpmTimer_Elapsed()
    {
      // A timeout ends the round without adding default entries, unlike the path where the last
      // reply arrives.
      this.epmTimer.Stop();

      this.NotifyCommunicationFinished();
    }

    /// <summary>
    /// Sends the epm lookup request.
    /// </summary>
    /// <param name="sourceMacAddress">The source mac address.</param>
    /// <param name="destinationMacAddress">The destination mac address.</param>
    /// <param name="sourceIpAddress">The source ip address.</param>
    /// <param name="destinationIpAddress">The destination ip address.</param>
    /// <param name="handle">The handle.</param>
    /// <param name="endianity">The endianity.</param>
    /// <param name="requestAttempt">The request attempt.</param>
    private void SendLookupRequest(string sourceMacAddress, string destinationMacAddress, string sourceIpAddress, string destinationIpAddress, byte[] handle, Endianity endianity, int requestAttempt = 1)
    {
      Packet packet = this.BuildEpmPacket(sourceMacAddress, destinationMacAddress, sourceIpAddress, destinationIpAddress, handle, endianity);
      // The attempt count is carried into the new entry so follow-up chains stay bounded by the
      // check in CheckObjectUuid.
      var entry = new RequestTableEntry(packet) { RequestAttempt = requestAttempt };
      this.cyclicRequests.Add(entry);

      // Cyclic lookups go to the normal buffer; on-demand ones use the above-normal buffer.
      this.Utilities.Communication.NormalBuffer.Enqueue(packet);
    }

    /// <summary>
    /// Sends the on demand epm lookup request.
    /// </summary>
    /// <param name="sourceMacAddress">The source mac address.</param>
    /// <param name="destinationMacAddress">The destination mac address.</param>
    /// <param name="sourceIpAddress">The source ip address.</param>
    /// <param name="destinationIpAddress">The destination ip address.</param>
    /// <param name="handle">The handle.</param>
    /// <param name="frameCallback">The User Interface Callback.</param>
    /// <param name="endianity">The endianity of the rpc request.</param>
    private void SendOnDemandLookupRequest(string sourceMacAddress, string destinationMacAddress, string sourceIpAddress, string destinationIpAddress, byte[] handle, FrameCallback frameCallback, Endianity endianity)
    {
      Packet packet = this.BuildEpmPacket(sourceMacAddress, destinationMacAddress, sourceIpAddress, destinationIpAddress, handle, endianity);
      var frame = new RequestTableEntry(packet, frameCallback);
      this.onDemandRequests.Add(frame);

      this.Utilities.Communication.AboveNormalBuffer.Enqueue(packet);
    }

    /// <summary>
    /// Builds an epm packet.
    /// </summary>
    /// <param name="sourceMacAddress">The source mac address.</param>
    /// <param name="destinationMacAddress">The destination mac.</param>
    /// <param name="sourceIpAddress">The source ip address.</param>
    /// <param name="destinationIpAddress">The destination ip address.</param>
    /// <param name="handle">The current finding handle.</param>
    /// <param name="endianity">The endianity of this datagram.</param>
    /// <returns>Built epm packet.</returns>
    private Packet BuildEpmPacket(string sourceMacAddress, string destinationMacAddress, string sourceIpAddress, string destinationIpAddress, byte[] handle, Endianity endianity)
    {
      var ethernetLayer = LayerBuilder.BuildEthernetLayer(sourceMacAddress, destinationMacAddress);
      var ipV4Layer = LayerBuilder.BuildIpV4Layer(sourceIpAddress, destinationIpAddress);
      // Source and destination UDP port both match the default TargetPort used elsewhere.
      var udpLayer = LayerBuilder.BuildUdpLayer(ScannerSettings.DefaultRpcPort, ScannerSettings.DefaultRpcPort);
      var rpcLayer = LayerBuilder.BuildRpcLayer(RpcPacketType.Request, "00000000-0000-0000-0000-000000000000", "e1af8308-5d1f-11c9-91a4-08002b14a0fa", "00000001-0001-0001-0100-000100010001", RpcOperation.LookUp, 3, 76, 32, endianity);
      var epmLayer = LayerBuilder.BuildEpmLayer("00000000-0000-0000-0000-000000000000", "dea00001-6c97-11d1-8271-00a02442df7d", handle);

      var packetBuilder = new PacketBuilder(ethernetLayer, ipV4Layer, udpLayer, rpcLayer, epmLayer);
      return packetBuilder.Build(DateTime.Now);
    }

    /// <summary>
    /// Updates im from entry in epm table.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <param name="annotation">The entry to update.</param>
    private void UpdateImFromEpmAnnotation(IScannerDevice device, string annotation)
    {
      // Null characters are removed and fields are split on runs of four spaces. Exactly three
      // fields are required: field 1 is the order number and field 2 holds the versions.
      var values = annotation.Replace("\0", string.Empty)
                       .Split(new string[] { "    " }, StringSplitOptions.RemoveEmptyEntries);

      if (device.ManufacturerID == 0x2a && string.IsNullOrEmpty(device.ImData.ManufacturerID) && values.Length == 3)
      {
        this.orderNumber = values[1].Trim(); // OrderId
        var versions = values[2].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries); // HardwareVersion & SoftwareVersion
        this.hardwareVersion = string.Empty;
        this.softwareVersion = string.Empty;

        // ParseVersionsFromAnnotation reads indexes 0 to 2, so at least three version fields are
        // required.
        if (versions.Length > 2)
        {
          this.ParseVersionsFromAnnotation(versions);
        }

        device.ImData.OrderID = this.orderNumber;
        device.ImData.HardwareRevision = this.hardwareVersion;
        device.ImData.SoftwareRevision = this.softwareVersion;
      }
    }

    /// <summary>
    /// Parses the versions from the annotation and separates them to devices order id and the hardware and software version.
    /// </summary>
    /// <param name="versions">A field array like ["V3.3"] or ["V4" "01" "03"].</param>
    private void ParseVersionsFromAnnotation(string[] versions)
    {
      // A numeric first field is the hardware version. Example: "2","V1","2","3" give hardware "2"
      // and software "V12.3".
      if (int.TryParse(versions[0], out var _))
      {
        this.hardwareVersion = versions[0];
        this.softwareVersion = versions[1] + versions[2];
      }
      else
      {
        // The hardware version may be appended to the order number as its last separate field
        var orderNumberData = this.orderNumber.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
        if (orderNumberData.Count >= 2)
        {
          this.hardwareVersion = orderNumberData.Last();
          if (int.TryParse(this.hardwareVersion, out _))
          {
            orderNumberData.RemoveAt(orderNumberData.Count - 1);
          }
          else
          {
            this.hardwareVersion = string.Empty;
          }

          this.orderNumber = string.Join(" ", orderNumberData);
        }

        // Example: "V4","01","03" give software "V401.03".
        this.softwareVersion = versions[0] + versions[1] + "." + versions[2];
      }

      // Fields from index 3 on are appended with a dot.
      for (int i = 3; i < versions.Length; i++)
      {
        this.softwareVersion += "." + versions[i];
      }
    }

    /// <inheritdoc/>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The timer is the only resource this class disposes.
        this.epmTimer?.Dispose();
      }
    }

    /// <inheritdoc/>
    public void Dispose()
    {
      // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
      this.Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
  }
}
