using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Icmp;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Common.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner
{
    /// <summary>
    /// Finds devices that answer no DCP request: by ARP within the adapter's subnets, and by ICMP
    /// echo through the gateway for forwarded addresses. Found devices go to one of the data
    /// manager's lists and into the topology; ICMP echo also checks that they are still there.
    /// </summary>
    public class IcmpProcessor : ProcessorBase, IDisposable
    {
        private readonly ArpProcessor arpProcessor;
        private readonly ScannerTimer icmpTimer;
        private readonly Dictionary<string, IScannerDevice> pendingEchoes;
        private readonly ushort identifier;
        private List<IScannerDevice> targetDevices;
        private IPAddress rangeStart;
        private IPAddress rangeEnd;
        private ushort sequenceNumber;

        public IcmpProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities, ArpProcessor arpProcessor)
            : base(dataManager, settings, scannerUtilities)
        {
            this.arpProcessor = arpProcessor;
            icmpTimer = new ScannerTimer(ScannerSettings.ArpHighTimeLimit, IcmpTimer_Elapsed, scannerUtilities.HandleException);
            pendingEchoes = new Dictionary<string, IScannerDevice>();
            // The low 16 bits of the tick count. Echo replies with another identifier are ignored,
            // so answers to pings sent from elsewhere are not counted.
            identifier = (ushort)(Environment.TickCount & 0xFFFF);
        }

        /// <summary>
        /// Sweeps the range from the IpAddressFrom/IpAddressTo options by ARP; answering devices
        /// become non-PROFINET devices.
        /// </summary>
        public void DiscoverUnknownDevicesInRange()
        {
            // Without a usable range the step reports itself finished at once instead of leaving
            // the chain waiting.
            if (!TrySetRange(Settings.LowerIcmpLimit, Settings.UpperIcmpLimit))
            {
                NotifyCommunicationFinished();
                return;
            }

            // Set before the sweep so AddDeviceFound files the replies into this list.
            targetDevices = DataManager.NonProfinetDevices;
            icmpTimer.SetTimer(ScannerSettings.ArpHighTimeLimit);
            arpProcessor.FindDevicesInRange(rangeStart.ToString(), rangeEnd.ToString(), AddDeviceFound);
            icmpTimer.Start();
        }

        /// <summary>
        /// Sweeps every active subnet of the SubnetIpRanges option (all its host addresses) by ARP.
        /// </summary>
        public void DiscoverDevicesInSubnetIpRanges()
        {
            targetDevices = DataManager.SubnetIpRangeDevices;
            icmpTimer.SetTimer(ScannerSettings.ArpHighTimeLimit);
            foreach (var ipRange in Settings.SubnetIpRanges)
            {
                // Entries whose address or mask does not parse are skipped without notice.
                if (!IPAddress.TryParse(ipRange.IpAddress, out var address) || !IPAddress.TryParse(ipRange.SubnetMask, out var mask))
                    continue;

                var first = address.GetNetworkAddress(mask).Increment();
                var last = address.GetBroadcastAddress(mask).Decrement();
                if (TrySetRange(first.ToString(), last.ToString()))
                {
                    arpProcessor.FindDevicesInRange(rangeStart.ToString(), rangeEnd.ToString(), AddDeviceFound);
                }
            }
            // The timer starts even when no subnet was usable, so the step still finishes.
            icmpTimer.Start();
        }

        /// <summary>
        /// Sends ICMP echo requests through the gateway to the IpAddressFrom/IpAddressTo range
        /// outside the adapter's subnet; answering addresses become IP-forwarded devices.
        /// </summary>
        public void DiscoverIpForwardedDevices()
        {
            var gatewayMac = DataManager.GatewayChassisId;
            // Without a gateway MAC there is nowhere to send the echoes.
            if (string.IsNullOrEmpty(gatewayMac) || !TrySetRange(Settings.LowerIcmpLimit, Settings.UpperIcmpLimit))
            {
                NotifyCommunicationFinished();
                return;
            }

            targetDevices = DataManager.IpForwardedDevices;
            icmpTimer.SetTimer(ScannerSettings.ArpHighTimeLimit);
            var network = IPAddress.Parse(DataManager.IpAddress).GetNetworkAddress(IPAddress.Parse(DataManager.SubnetMask));
            var broadcast = IPAddress.Parse(DataManager.Broadcast ?? DataManager.IpAddress);
            // Addresses inside the adapter's own subnet are left to ARP; only those outside get an
            // echo through the gateway.
            for (var address = rangeStart; !IsIpAddressHigher(address, rangeEnd); address = address.Increment())
            {
                if (!address.IsInRange(network, broadcast))
                {
                    SendEchoRequest(gatewayMac, address.ToString(), null);
                }
                if (address.Equals(IPAddress.Broadcast))
                    break;
            }
            icmpTimer.Start();
        }

        /// <summary>
        /// Pings the non-PROFINET devices that pass the filter: those that answer get their names
        /// updated, the others leave the topology when the timer elapses.
        /// </summary>
        public void UpdateDeviceNames(CommunicationFilter communicationFilter)
        {
            // Cleared so late ARP replies and unmatched echo replies from an earlier sweep add
            // nothing.
            targetDevices = null;
            pendingEchoes.Clear();
            var devices = DataManager.NonProfinetDevices.Concat(DataManager.SubnetIpRangeDevices).Where(d => communicationFilter(d)).ToList();
            foreach (var device in devices)
            {
                // Devices without a MAC or IP cannot be pinged and are never removed here.
                if (!string.IsNullOrEmpty(device.ChassisId) && !string.IsNullOrEmpty(device.IpAddress))
                {
                    // Registered before sending so a fast reply finds its entry. A second device
                    // with the same IP replaces the first.
                    pendingEchoes[device.IpAddress] = device;
                    SendEchoRequest(device.ChassisId, device.IpAddress, device);
                }
            }

            // With nothing to wait for, the short limit ends the step soon.
            icmpTimer.SetTimer(pendingEchoes.Any() ? ScannerSettings.ArpHighTimeLimit : ScannerSettings.ArpLowTimeLimit);
            icmpTimer.Start();
        }

        public void ProcessIcmpResponse(Packet packet)
        {
            var icmp = packet.IcmpDatagram();
            if (icmp == null || icmp.MessageType != IcmpMessageType.EchoReply || icmp.Identifier != identifier)
                return;

            var ipAddress = packet.SourceIpAddress();
            // A reply to a pending ping confirms the device and keeps it out of the removal when
            // the timer elapses.
            if (pendingEchoes.TryGetValue(ipAddress, out var device))
            {
                pendingEchoes.Remove(ipAddress);
                device.UpdateDeviceName();
                return;
            }

            // Unsolicited replies count only during the forwarded-device sweep. Such a device gets
            // no MAC and is deduplicated by IP.
            if (targetDevices == DataManager.IpForwardedDevices)
            {
                AddDevice(string.Empty, ipAddress, DataManager.IpForwardedDevices);
            }
        }

        public void Refresh()
        {
            // The timer is stopped first so an elapse cannot remove devices while the state is
            // reset.
            icmpTimer.Stop();
            arpProcessor.Refresh();
            pendingEchoes.Clear();
            targetDevices = null;
        }

        private bool TrySetRange(string lower, string upper)
        {
            // Unparsable bounds, or the default address, mean the option is unset.
            if (!IPAddress.TryParse(lower, out var start) || !IPAddress.TryParse(upper, out var end) ||
                lower == ScannerSettings.defaultIpAddress || upper == ScannerSettings.defaultIpAddress)
                return false;

            if (IsIpAddressHigher(start, end))
            {
                var swap = start;
                start = end;
                end = swap;
            }

            rangeStart = start;
            rangeEnd = end;
            return true;
        }

        /// <summary>
        /// ARP replies of the sweep; only addresses inside the swept range count.
        /// </summary>
        private void AddDeviceFound(string macAddress, string sourceIpAddress, string destinationIpAddress)
        {
            // Replies that come before a range is set, after Refresh, or from outside the range
            // are dropped.
            if (targetDevices == null || rangeStart == null || !IPAddress.TryParse(sourceIpAddress, out var address) || !address.IsInRange(rangeStart, rangeEnd))
                return;

            // Each reply in range resets the timer, so the sweep ends only after replies stop
            // arriving.
            icmpTimer.Reset();
            AddDevice(macAddress, sourceIpAddress, targetDevices);
        }

        private void AddDevice(string macAddress, string ipAddress, List<IScannerDevice> devices)
        {
            var known = DataManager.Devices.Concat(DataManager.NonProfinetDevices).Concat(DataManager.IpForwardedDevices).Concat(DataManager.SubnetIpRangeDevices).ToList();
            // A known MAC in any letter case, or a known IP when no MAC is given, in any of the
            // four lists means the device already exists.
            if (known.Any(d => d != null && (!string.IsNullOrEmpty(macAddress) ? string.Equals(d.ChassisId, macAddress, StringComparison.InvariantCultureIgnoreCase) : d.IpAddress == ipAddress)))
                return;

            var device = DataManager.DomainFactory.CreateDevice();
            device.ChassisId = macAddress;
            device.IpAddress = ipAddress;
            device.NetworkMask = DataManager.SubnetMask;
            device.SetControlInterface(DataManager.DeviceControl);
            device.UpdateDeviceName();
            devices.Add(device);
            DataManager.AddDevice(device);
        }

        private void SendEchoRequest(string destinationMac, string destinationIp, IScannerDevice device)
        {
            var sourceIp = DataManager.IpAddress;
            // For a pinged device, an address from the DSC table entry of its IP is used as the
            // source instead of the adapter's.
            if (device != null && DataManager.DscTable.TryGetIpAddress(destinationIp, ScannerSettings.EmptyIpAddress, out var entry) && entry.IpAddress != null)
            {
                sourceIp = entry.IpAddress.ToString();
            }

            // The sequence number rises per echo and wraps from 65535 to 0. Replies are matched by
            // identifier and source address, not by sequence.
            var packet = new PacketBuilder(
                LayerBuilder.BuildEthernetLayer(DataManager.MacAddress, destinationMac),
                LayerBuilder.BuildIpV4Layer(sourceIp, destinationIp),
                new IcmpEchoLayer { Identifier = identifier, SequenceNumber = ++sequenceNumber }).Build(DateTime.Now);
            Utilities.Communication.NormalBuffer.Enqueue(packet);
        }

        private void IcmpTimer_Elapsed()
        {
            icmpTimer.Stop();
            // Devices still pending gave no reply. They leave both lists, where Remove on a list
            // without them does nothing, and the topology.
            foreach (var device in pendingEchoes.Values.ToList())
            {
                DataManager.NonProfinetDevices.Remove(device);
                DataManager.SubnetIpRangeDevices.Remove(device);
                DataManager.RemoveDevice(device);
            }
            pendingEchoes.Clear();
            NotifyCommunicationFinished();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                icmpTimer?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
