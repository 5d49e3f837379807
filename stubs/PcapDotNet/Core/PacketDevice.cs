// Stand-in replacement of the PcapDotNet capture library, written for this project from its callers.
using System;
using System.Collections.ObjectModel;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.StandIn;

namespace PcapDotNet.Core
{
    [Flags]
    public enum PacketDeviceOpenAttributes
    {
        None = 0,
        Promiscuous = 1
    }

    public interface IPacketDevice
    {
        string Name { get; }

        string Description { get; }

        PacketCommunicator Open(int snapshotLength, PacketDeviceOpenAttributes attributes, int readTimeout);
    }

    public abstract class PacketDevice : IPacketDevice
    {
        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract PacketCommunicator Open(int snapshotLength, PacketDeviceOpenAttributes attributes, int readTimeout);
    }

    /// <summary>
    /// A network adapter of this machine. Here there is one: the stand-in network of simulated
    /// PROFINET devices (see StandInNetwork); no frame leaves the process.
    /// </summary>
    public sealed class LivePacketDevice : PacketDevice
    {
        private LivePacketDevice()
        {
        }

        public static ReadOnlyCollection<LivePacketDevice> AllLocalMachine =>
            new ReadOnlyCollection<LivePacketDevice>(new[] { new LivePacketDevice() });

        public override string Name => @"rpcap://\Device\NPF_" + StandInNetwork.AdapterId;

        public override string Description => "Stand-in network (" + StandInNetwork.Devices.Count + " simulated devices)";

        /// <summary>
        /// This computer's address and subnet mask on the stand-in network.
        /// </summary>
        public ReadOnlyCollection<DeviceAddress> Addresses =>
            new ReadOnlyCollection<DeviceAddress>(new[] { new DeviceAddress(new IpV4SocketAddress(StandInNetwork.PcIpAddress), new IpV4SocketAddress(StandInNetwork.PcSubnetMask)) });

        public override PacketCommunicator Open(int snapshotLength, PacketDeviceOpenAttributes attributes, int readTimeout) =>
            new PacketCommunicator(snapshotLength, readTimeout);
    }

    public sealed class DeviceAddress
    {
        public DeviceAddress(SocketAddress address, SocketAddress netmask)
        {
            Address = address;
            Netmask = netmask;
        }

        public SocketAddress Address { get; }

        public SocketAddress Netmask { get; }
    }

    public abstract class SocketAddress
    {
    }

    public sealed class IpV4SocketAddress : SocketAddress
    {
        public IpV4SocketAddress(IpV4Address address)
        {
            Address = address;
        }

        public IpV4Address Address { get; }

        public override string ToString() => Address.ToString();
    }
}
