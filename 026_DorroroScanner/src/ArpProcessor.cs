/*
 * Discovers which local addresses can be used on each subnet the scanner has to reach, and answers
 * ARP for them. A table of subnets is rebuilt from three sources: the adapter's own ranges, the
 * subnets of known devices that pass a filter, and configured subnet ranges. Each entry gets an IP
 * address, either the adapter's own or one found by sweeping downward past addresses known devices
 * already use. Each swept candidate is probed with an ARP request. Replies from a probed address
 * restart the sweep below it, and requests aimed at a table address are answered with the adapter
 * MAC. A shared timer marks the end of this phase, while on-demand requests and range scans hand
 * replies to caller-supplied callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Arp;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Configuration;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Common.Extensions;
using Velteza.Scanner.Domain.Utils;
using LayerBuilder = Dorroro.Scanner.Infrastructure.LayerBuilder;

namespace Dorroro.Scanner
{
    /// <summary>
    /// Received ARP packets enter through ProcessArpResponse, and every outgoing frame is queued on
    /// one of the communication buffers rather than sent directly. The public update methods must
    /// run before table-based replies and on-demand source selection can find anything.
    /// </summary>
    public class ArpProcessor : ProcessorBase, IDisposable
    {
        /// <summary>
        /// Snapshot of device IPs that the downward sweep must skip. It is taken in the constructor
        /// and in UpdateDscTable(CommunicationFilter), but not in UpdateIpRangesDscTable, so that
        /// method sweeps against the previous snapshot.
        /// </summary>
        private List<string> usedIpAddresses;

        /// <summary>
        /// Marks the end of the discovery phase. When it elapses, ArpTimer_Elapsed stops it and
        /// reports that communication has finished; CheckDcpIpAddresses resets it each time a
        /// probed address answers.
        /// </summary>
        private readonly ScannerTimer arpTimer;
        /// <summary>
        /// Pending on-demand requests. An entry leaves either when its reply arrives
        /// (CheckOnDemandState) or when its own timer elapses (OnDemandEntryTimerElapsed).
        /// </summary>
        private readonly RequestTable onDemandRequests;

        /// <summary>
        /// Set by FindDevicesInRange and then invoked for every ARP reply, whether or not it came
        /// from a range scan.
        /// </summary>
        private AddDeviceCallback addDeviceCallback;
        /// <summary>
        /// Raised by Refresh and cleared at the start of FindDevicesInRange; the range loop checks
        /// it before each request so a refresh can cut a scan short.
        /// </summary>
        private bool resetTriggered;

        // Constructor
        public ArpProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities)
            : base(dataManager, settings, scannerUtilities)
        {
            // Created with the short interval of 10 and left stopped; the update methods set the
            // interval and start it.
            arpTimer = new ScannerTimer(10, ArpTimer_Elapsed, scannerUtilities.HandleException);
            onDemandRequests = new RequestTable();
            usedIpAddresses = DataManager.Devices.ToList().Select(p => p.IpAddress).ToList();
        }

        // Read from communication filter.
        public void UpdateDscTable(CommunicationFilter communicationFilter)
        {
            // Already used ip addresses.
            usedIpAddresses = DataManager.Devices.ToList().Select(p => p.IpAddress).ToList();

            // The short interval is set first, so an empty table finishes almost at once; it is
            // raised to 1000 below only if there are entries to wait for.
            arpTimer.SetTimer(10);
            // The table is cleared before rebuilding because each add step below checks the
            // current contents to avoid duplicates.
            DataManager.DscTable.Clear();
            AddNetworkAdapterAddressToDscTable();
            FindBroadcastIpAddresses(communicationFilter);

            // A copy is iterated because FindDscIpAddress and the entries' address changes run
            // while the table is being walked. An entry inside an adapter range takes that
            // adapter's address; any other entry gets a swept address and a probe.
            foreach (var entry in DataManager.DscTable.Entries.ToList())
            {
                var adapterAddress = GetAdapterAddress(entry);
                if (adapterAddress != null && 
                    IPAddress.TryParse(adapterAddress.IpAddress, out var parsedAddress))
                {
                    entry.IpAddress = parsedAddress;
                }
                else
                {
                    FindDscIpAddress(entry);
                }
            }

            // Sent after the subnet probes; the gateway's reply is picked up by
            // CheckGatewayAddress.
            FindGatewayMacAddress();
            if (DataManager.DscTable.Entries.Any())
            {
                arpTimer.SetTimer(1000);
            }

            arpTimer.Start();
        }

        /// <summary>
        /// Same sequence as UpdateDscTable(CommunicationFilter), except that device subnets are
        /// replaced by the configured SubnetIpRanges and the used-address snapshot is not
        /// refreshed. The filter parameter is not read.
        /// </summary>
        public void UpdateIpRangesDscTable(CommunicationFilter communicationFilter)
        {
            arpTimer.SetTimer(10);
            DataManager.DscTable.Clear();
            AddNetworkAdapterAddressToDscTable();
            FindIpRangeBroadcastIpAddresses();

            foreach (var entry in DataManager.DscTable.Entries.ToList())
            {
                var adapterAddress = GetAdapterAddress(entry);
                if (adapterAddress != null &&
                    IPAddress.TryParse(adapterAddress.IpAddress, out var parsedAddress))
                {
                    entry.IpAddress = parsedAddress;
                }
                else
                {
                    FindDscIpAddress(entry);
                }
            }

            FindGatewayMacAddress();
            if (DataManager.DscTable.Entries.Any())
            {
                arpTimer.SetTimer(1000);
            }

            arpTimer.Start();
        }

        /// <summary>
        /// Returns the adapter range whose IP lies between the entry's network address and its
        /// broadcast address. If several ranges match, the last one in AdapterIpRanges wins; ranges
        /// whose IP or mask fail to parse are skipped; null means no adapter sits in that subnet.
        /// </summary>
        private ScannerIpRangeConfiguration GetAdapterAddress(DscTableEntry broadcastIpAddress)
        {
            ScannerIpRangeConfiguration adapterIpAddress = null;
            foreach (var ipRange in DataManager.AdapterIpRanges)
            {
                if (!IPAddress.TryParse(ipRange.IpAddress, out var ipAddress) ||
                    !IPAddress.TryParse(ipRange.SubnetMask, out var ipMask))
                    continue;
                var broadcastAddress = broadcastIpAddress.Broadcast;
                var subnetAddress = broadcastIpAddress.Broadcast.GetNetworkAddress(broadcastIpAddress.SubnetMask);
                if (ipAddress.IsInRange(subnetAddress, broadcastAddress))
                {
                    adapterIpAddress = ipRange;
                }
            }

            return adapterIpAddress;
        }

        /// <summary>
        /// For each configured range with a parsable IP and mask, adds an entry for the range's
        /// broadcast address. If the gateway address is valid, it also adds an entry for the
        /// gateway's broadcast address under the same mask. Both are skipped when the table already
        /// holds that IP and mask.
        /// </summary>
        private void FindIpRangeBroadcastIpAddresses()
        {
            foreach (var communicationObject in Settings.SubnetIpRanges.ToList())
            {
                bool validAddress = IPAddress.TryParse(communicationObject.IpAddress, out var parsedDeviceIpAddress);
                bool validMask = IPAddress.TryParse(communicationObject.SubnetMask, out var parsedDeviceMask);

                // Both TryParse calls have already run; the non-short-circuit & only combines
                // their results.
                if (!(validAddress & validMask))
                    continue;

                var deviceBroadcastAddress = parsedDeviceIpAddress.GetBroadcastAddress(parsedDeviceMask);
                if (!DataManager.DscTable.TryGetIpAddress(communicationObject.IpAddress.ToString(), 
                        communicationObject.SubnetMask, out var entry))
                {
                    var dscTableEntry = new DscTableEntry(
                        deviceBroadcastAddress, 
                        parsedDeviceMask);
                    DataManager.DscTable.Add(dscTableEntry);
                }

                // parsedDeviceIpAddress is reused here to hold the parsed gateway address.
                if (!communicationObject.GatewayIpAddress.IsValidGatewayAddress() ||
                    !IPAddress.TryParse(communicationObject.GatewayIpAddress, out parsedDeviceIpAddress))
                    continue;

                var gatewayBroadcastAddress = parsedDeviceIpAddress.GetBroadcastAddress(parsedDeviceMask);
                if (!DataManager.DscTable.TryGetIpAddress(communicationObject.GatewayIpAddress.ToString(),
                        communicationObject.SubnetMask, out entry))
                {
                    var dscTableEntry = new DscTableEntry(
                        gatewayBroadcastAddress,
                        parsedDeviceMask);
                    DataManager.DscTable.Add(dscTableEntry);
                }
            }
        }

        private void FindGatewayMacAddress()
        {
            var macAddress = DataManager.MacAddress;
            var ipAddress = DataManager.IpAddress;
            var gateway = DataManager.Gateway;
            if (!string.IsNullOrEmpty(gateway) &&
                gateway != "0.0.0.0" &&
                !string.IsNullOrEmpty(macAddress) &&
                !string.IsNullOrEmpty(ipAddress))
            {
                SendArpRequest(macAddress, "ff:ff:ff:ff:ff:ff", ipAddress, gateway);
            }
        }

        /// <summary>
        /// Adds one entry per parsable adapter range, keeping the adapter's own IP.
        /// GetAdapterAddress then matches these entries, so they never need a swept address.
        /// </summary>
        private void AddNetworkAdapterAddressToDscTable()
        {
            foreach (var adapterIpAddress in DataManager.AdapterIpRanges)
            {
                if (!IPAddress.TryParse(adapterIpAddress.IpAddress, out var parsedAddress))
                    continue;
                if (!IPAddress.TryParse(adapterIpAddress.SubnetMask, out var parsedMask))
                    continue;
                if (DataManager.DscTable.TryGetIpAddress(adapterIpAddress.IpAddress, adapterIpAddress.SubnetMask, out var entry))
                    continue;

                var broadcastAddress = parsedAddress.GetBroadcastAddress(parsedMask);
                var dscTableEntry = new DscTableEntry(adapterIpAddress.IpAddress, broadcastAddress.ToString(), adapterIpAddress.SubnetMask);
                DataManager.DscTable.Add(dscTableEntry);
            }
        }

        // Update dscTable from user request.
        public void UpdateDscTable(string ipAddress, TaskCallback callback)
        {
            var parsedIpAddress = IPAddress.Parse(ipAddress);
            var mask = IPAddress.Parse("255.255.255.0");
            var dscEntry = new DscTableEntry(
                parsedIpAddress.GetBroadcastAddress(mask),
                mask,
                callback,
                Utilities.HandleException);
            // The entry is added without clearing the table or starting the timer, and sweeping
            // starts at once; the callback and exception handler are handed to the entry.
            DataManager.DscTable.Add(dscEntry);
            FindDscIpAddress(dscEntry);
        }

        // Perform on-demand arp request.
        public void SendOnDemandArpRequest(string ipAddress, FrameCallback callback)
        {
            // Defaults to the adapter's IP. If the table holds an entry for the target, that
            // entry's chosen address is used, so the request leaves from an address in the
            // target's subnet.
            var sourceAddress = DataManager.IpAddress;
            if (DataManager.DscTable.TryGetIpAddress(ipAddress, ScannerSettings.EmptyIpAddress, out var entry))
            {
                sourceAddress = entry.IpAddress.ToString();
            }

            // Broadcast to every host; the reply is matched back to the caller by sender IP in
            // CheckOnDemandState.
            SendArpOnDemandRequest(DataManager.MacAddress, "ff:ff:ff:ff:ff:ff", sourceAddress, ipAddress, callback);
        }

        // Process received Arp response.
        public void ProcessArpResponse(Packet packet)
        {
            // Returns null for packets without an ARP layer, which are ignored.
            var arpMessage = packet.ArpDatagram();

            if (arpMessage == null)
                return;

            PrintArpResponse(arpMessage);

            switch (arpMessage.Operation)
            {
                // For a request, the asker's IP becomes the reply's destination, and the IP it
                // asked about becomes the reply's source. A reply goes out only when that IP is
                // one of the table's addresses.
                case ArpOperation.Request:
                {
                    var sourceMacAddress = arpMessage.SenderHardwareMacAddress.ToString();
                    var destinationIpAddress = arpMessage.SenderProtocolIpV4Address.ToString();
                    var sourceIpAddress = arpMessage.TargetProtocolIpV4Address.ToString();
                    ResponseToDscIpAdresses(sourceMacAddress, sourceIpAddress, destinationIpAddress);
                    break;
                }

                // All four checks run for every reply, so one packet can move a sweep forward,
                // record the gateway MAC, reach the range-scan callback and complete an on-demand
                // request.
                case ArpOperation.Reply:
                {
                    var sourceMacAddress = arpMessage.SenderHardwareMacAddress.ToString();
                    var sourceIpAddress = arpMessage.SenderProtocolIpV4Address.ToString();
                    CheckDcpIpAddresses(sourceMacAddress, sourceIpAddress);
                    CheckGatewayAddress(sourceMacAddress, sourceIpAddress);
                    CheckNonProfinetDevices(packet);
                    CheckOnDemandState(packet, sourceIpAddress);
                    break;
                }
            }
        }

        /// <summary>
        /// Whatever MAC answered for the gateway IP is stored as the gateway's chassis id.
        /// </summary>
        private void CheckGatewayAddress(string sourceMacAddress, string sourceIpAddress)
        {
            if (sourceIpAddress == DataManager.Gateway)
            {
                DataManager.GatewayChassisId = sourceMacAddress;
            }
        }

        private void CheckOnDemandState(Packet packet, string sourceIpAddress)
        {
            if (!onDemandRequests.TryGetArpEntry(sourceIpAddress, out var entry)) 
                return;

            // The entry is removed before its callback runs, so a second reply from the same IP
            // cannot complete it again.
            onDemandRequests.Remove(entry);
            entry.AddResponsePacket(packet);
            entry.Callback?.Invoke(entry.Response);
        }

        /// <summary>
        /// Stops a running range scan, drops pending on-demand requests and stops the phase timer;
        /// the table itself is left as it is.
        /// </summary>
        public void Refresh()
        {
            resetTriggered = true;
            onDemandRequests.Clear();  
            arpTimer.Stop();
        }

        /// <summary>
        /// Uses only devices that can communicate and pass the filter. It skips a device whose
        /// subnet broadcast equals the data manager's Broadcast, and any device already found in
        /// the table.
        /// </summary>
        private void FindBroadcastIpAddresses(CommunicationFilter communicationFilter)
        {
            foreach (var communicationDevice in DataManager.Devices.ToList().Where(device => device.IsCommunicationPossible() && communicationFilter(device)))
            {
                bool validAddress = IPAddress.TryParse(communicationDevice.IpAddress, out var parsedDeviceIpAddress);
                bool validMask = IPAddress.TryParse(communicationDevice.NetworkMask, out var parsedDeviceMask);

                // Both TryParse calls have already run; the non-short-circuit & only combines
                // their results.
                if (!(validAddress & validMask))
                    continue;

                var deviceBroadcastAddress = parsedDeviceIpAddress.GetBroadcastAddress(parsedDeviceMask);
                if (DataManager.Broadcast == deviceBroadcastAddress.ToString() ||
                    DataManager.DscTable.TryGetIpAddress(communicationDevice, out var entry))
                    continue;

                var dscTableEntry = new DscTableEntry(
                    deviceBroadcastAddress, 
                    parsedDeviceMask);
                DataManager.DscTable.Add(dscTableEntry);
            }
        }

        // Finds a free local ip address in the subnet of the entry.
        private void FindDscIpAddress(DscTableEntry addressEntry)
        {
            // Walks downward from StartingAddress and takes the first address not in
            // usedIpAddresses. Only one candidate is chosen per call: the loop stops as soon as
            // foundEmptySpot is set, even though it has already stepped sweepAddress once more.
            var foundEmptySpot = string.Empty;
            var startAddress = addressEntry.StartingAddress;
            var startAddressString = startAddress.ToString();
            var sweepAddress = startAddress.Decrement();
            var sweepAddressString = sweepAddress.ToString();

            while (string.IsNullOrEmpty(foundEmptySpot) && sweepAddressString != startAddressString)
            {
                if (!usedIpAddresses.Contains(sweepAddressString))
                {
                    foundEmptySpot = sweepAddressString;
                    addressEntry.IpAddress = sweepAddress;
                }

                sweepAddress = sweepAddress.Decrement();
                sweepAddressString = sweepAddress.ToString();
                // When ShouldStartFromBroadcast reports true, the sweep wraps to one below the
                // broadcast address and keeps descending towards the start.
                if (sweepAddress.ShouldStartFromBroadcast(startAddress, addressEntry.SubnetMask))
                {
                    sweepAddress = addressEntry.Broadcast.Decrement();
                    sweepAddressString = sweepAddress.ToString();
                }
            }

            var macAddress = DataManager.MacAddress;
            var ipAddress = DataManager.IpAddress;
            // The candidate is probed from the adapter's own identity. A reply means the address
            // is taken, and CheckDcpIpAddresses then calls this method again from that address.
            if (!string.IsNullOrEmpty(foundEmptySpot) &&
                !string.IsNullOrEmpty(macAddress) &&
                !string.IsNullOrEmpty(ipAddress))
            {
                SendArpRequest(macAddress, "ff:ff:ff:ff:ff:ff", ipAddress, foundEmptySpot);
            }
        }

        /// <summary>
        /// Answers with the adapter MAC so the asker maps the table's address to this host. The
        /// reply goes on the high buffer.
        /// </summary>
        private void ResponseToDscIpAdresses(string destinationMac, string sourceIpAddress, string destinationIpAddress)
        {
            var macAddress = DataManager.MacAddress;
            if (!string.IsNullOrEmpty(macAddress) &&
                DataManager.DscTable.TryGetEntry(sourceIpAddress, out var dscEntry))
            {
                    SendArpReply(macAddress, destinationMac,
                        sourceIpAddress, destinationIpAddress);
            }
        }

        /// <summary>
        /// When the table reports a matching entry for a replying sender, the probed address is
        /// taken. The sweep restarts below it, and the timer is reset so the phase waits for the
        /// new probe.
        /// </summary>
        private void CheckDcpIpAddresses(string sourceMacAddress, string sourceIpAddress)
        {
            if (!DataManager.DscTable.TryGetEntry(sourceMacAddress, sourceIpAddress, out var dscEntry))
                return;

            var parsedAddress = IPAddress.Parse(sourceIpAddress);
            dscEntry.StartingAddress = parsedAddress;
            dscEntry.MacAddress = sourceMacAddress;
            FindDscIpAddress(dscEntry);
            arpTimer.Reset();
        }

        public void FindDevicesInRange(
            string lowerIcmpLimit,
            string upperIcmpLimit,
            AddDeviceCallback addDeviceCallback)
        {
            this.addDeviceCallback = addDeviceCallback;
            var lowerLimit = IPAddress.Parse(lowerIcmpLimit);
            var upperLimit = IPAddress.Parse(upperIcmpLimit);

            // Equal limits are also swapped, which changes nothing.
            if (IsIpAddressEqualOrHigher(lowerLimit, upperLimit))
            {
                var tmp = lowerLimit;
                lowerLimit = upperLimit;
                upperLimit = tmp;
            }

            resetTriggered = false;
            for (;
                 !IsIpAddressHigher(lowerLimit, upperLimit) && !resetTriggered;
                 lowerLimit = lowerLimit.Increment())
            {
                SendArpRequest(
                    DataManager.MacAddress,
                    "ff:ff:ff:ff:ff:ff",
                    DataManager.IpAddress,
                    lowerLimit.ToString());
            }
        }

        /// <summary>
        /// Reports the sender MAC from the Ethernet header, plus the ARP sender and target IPs, to
        /// the range-scan callback if one is set.
        /// </summary>
        private void CheckNonProfinetDevices(Packet packet)
        {
            var arpPacket = packet.ArpDatagram();
            if (arpPacket == null)
                return;

            var macAddress = packet.SourceMacAddress();
            var ipAddress = packet.ArpSenderIpAddress();
            var targetAddress = packet.ArpTargetIpAddress();
            addDeviceCallback?.Invoke(macAddress, ipAddress, targetAddress);
        }

        /// <summary>
        /// The timer is stopped first so that completion is reported once per start.
        /// </summary>
        public void ArpTimer_Elapsed()
        {
            arpTimer.Stop();
            NotifyCommunicationFinished();
        }

        // Request packet to obtain MAC.
        private void SendArpRequest(string sourceMacAddress,
            string destinationMac,
            string sourceIpAddress,
            string destinationIpAddress)
        {
            var arpRequestPacket = BuildArpPacket(ArpOperation.Request,
                sourceMacAddress, destinationMac,
                sourceIpAddress, destinationIpAddress);
            // Discovery and gateway probes use the normal buffer.
            Utilities.Communication.NormalBuffer.Enqueue(arpRequestPacket);
        }


        // On demand Request packet to obtain MAC.
        private void SendArpOnDemandRequest(string sourceMacAddress,
             string destinationMacAddress,
             string sourceIpAddress,
             string destinationIpAddress,
             FrameCallback callback)
        {
            // The on-demand entry keeps the built packet together with the caller's callback, the
            // value 3 and the exception handler.
            var arpRequestPacket = BuildArpPacket(ArpOperation.Request,
                sourceMacAddress, destinationMacAddress,
                sourceIpAddress, destinationIpAddress);
            var requestEntry = new RequestTableEntry(
                arpRequestPacket,
                callback,
                3,
                Utilities.HandleException);

            // The handler is attached before the entry is added, so no timeout can be lost.
            requestEntry.TimerElapsed += OnDemandEntryTimerElapsed;

            onDemandRequests.Add(requestEntry);
            // On-demand requests use the above-normal buffer, ahead of discovery probes on the
            // normal buffer.
            Utilities.Communication.AboveNormalBuffer.Enqueue(arpRequestPacket);
        }

        /// <summary>
        /// A request that timed out is unsubscribed and removed, so a late reply finds nothing in
        /// CheckOnDemandState; the caller's callback is not called here.
        /// </summary>
        private void OnDemandEntryTimerElapsed(object sender, EventArgs e)
        {
            var request = sender as RequestTableEntry;
            if (request == null)
                return;

            request.TimerElapsed -= OnDemandEntryTimerElapsed;

            onDemandRequests.Remove(request);
        }

        // Reply packet announcing our MAC.
        private void SendArpReply(string sourceMacAddress,
            string destinationMacAddress,
            string sourceIpAddress,
            string destinationIpAddress)
        {
            var arpReplyPacket = BuildArpPacket(ArpOperation.Reply,
                sourceMacAddress, destinationMacAddress,
                sourceIpAddress, destinationIpAddress);
            Utilities.Communication.HighBuffer.Enqueue(arpReplyPacket);
        }

        // Used to build Arp Packet.
        private Packet BuildArpPacket(
            ArpOperation operation,
            string sourceMac,
            string destinationMac,
            string sourceIp,
            string destinationIp)
        {
            var ethernetLayer = LayerBuilder.BuildEthernetLayer(sourceMac, destinationMac);
            var arpLayer = LayerBuilder.BuildArpLayer(operation,
                sourceMac, sourceIp,
                destinationMac, destinationIp);

            var packetBuilder = new PacketBuilder(ethernetLayer, arpLayer);

            return packetBuilder.Build(DateTime.Now);
        }

        /// <summary>
        /// Writes the decoded ARP fields to the console only when IsDebug is set.
        /// </summary>
        private void PrintArpResponse(ArpDatagram arp)
        {
            if (!Settings.IsDebug) return;

            Console.WriteLine();
            Console.WriteLine("ARP");
            Console.WriteLine();
            Console.WriteLine("HardwareType: " + arp.HardwareType);
            Console.WriteLine("ProtocolType: " + arp.ProtocolType);
            Console.WriteLine("HardwareLength: " + arp.HardwareLength);
            Console.WriteLine("ProtocolLength: " + arp.ProtocolLength);
            Console.WriteLine("Operation: " + arp.Operation);
            Console.WriteLine("SenderHardwareMacAddress: " + arp.SenderHardwareMacAddress);
            Console.WriteLine("SenderProtocolIpV4Address: " + arp.SenderProtocolIpV4Address);
            Console.WriteLine("TargetHardwareMacAddress: " + arp.TargetHardwareMacAddress);
            Console.WriteLine("TargetProtocolIpV4Address: " + arp.TargetProtocolIpV4Address);
        }

        /// <summary>
        /// Only the timer is released; with disposing false nothing is done.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            arpTimer?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
