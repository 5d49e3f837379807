using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Dorroro.Domain;
using Dorroro.Domain.Factories;
using Dorroro.Scanner;
using Dorroro.Scanner.Communication;
using Dorroro.Scanner.Communication.PacketCapture;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;
using PcapDotNet.Core;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Configuration;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Services.Options;
using Xunit;

namespace Dorroro.Tests.Scanner
{
    /// <summary>
    /// The scanner's jobs on the stand-in network of Data/Scanner/standin-network.xml: a
    /// controller (plc-1), an IO device (io-1) and a device without a name of station.
    /// </summary>
    [Collection("StandInNetwork")]
    public class ScannerJobsTests
    {
        private const int Timeout = 20000;

        /// <summary>
        /// One scanner on the stand-in network for all tests. It stays connected: under Mono its
        /// receive loop cannot be stopped, because the end of the loop is reported through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private static readonly Lazy<NetworkScanner> Scanner = new Lazy<NetworkScanner>(Connect);

        static ScannerJobsTests()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanner", "standin-network.xml"));
        }

        [Fact]
        public void IdentifyFindsTheThreeDevicesWithTheirDcpData()
        {
            {
                var scanner = Scanner.Value;
                RunAndWait(scanner.Processors.DcpProcessor, scanner.IdentifyDevices);

                var devices = scanner.DataManager.Devices.ToList();
                Assert.Equal(3, devices.Count);
                var plc = devices.Single(d => d.NameOfStation == "plc-1");
                Assert.Equal("02:1B:1B:10:00:01", plc.ChassisId, StringComparer.OrdinalIgnoreCase);
                Assert.Equal("192.168.0.1", plc.IpAddress);
                Assert.Equal("255.255.255.0", plc.NetworkMask);
                Assert.Equal(0x002A, plc.ManufacturerID);
                Assert.Equal(0x0E01, plc.DeviceID);
                Assert.True(plc.InterfaceRole.CanBeController());
                Assert.Contains(plc, scanner.DataManager.Controllers);
                var io = devices.Single(d => d.NameOfStation == "io-1");
                Assert.Equal(ScannerInterfaceRole.Device, io.InterfaceRole);
                Assert.Equal(0x0313, io.DeviceID);
                var unnamed = devices.Single(d => d.ChassisId.Equals("02:1b:1b:40:00:01", StringComparison.OrdinalIgnoreCase));
                Assert.Equal(string.Empty, unnamed.NameOfStation);
                Assert.Equal("192.168.0.3", unnamed.IpAddress);
            }
        }

        [Fact]
        public void SubnetRangeScanFindsTheDevicesInTheRangeOnly()
        {
            // 192.168.0.2/31: the sweep covers .2 and .3 (io-1 and the unnamed device), not plc-1.
            var options = new OptionsManager(Path.GetTempPath());
            options.SetOptionValue("SubnetIpRanges", new List<ScannerIpRangeConfiguration>
            {
                new ScannerIpRangeConfiguration { IsActive = true, IpAddress = "192.168.0.2", SubnetMask = "255.255.255.254", GatewayIpAddress = "0.0.0.0" },
                new ScannerIpRangeConfiguration { IsActive = false, IpAddress = "192.168.0.1", SubnetMask = "255.255.255.255", GatewayIpAddress = "0.0.0.0" }
            }, false);
            var scanner = Connect(options);

            RunAndWait(scanner.Processors.IcmpProcessor, scanner.Processors.IcmpProcessor.DiscoverDevicesInSubnetIpRanges);

            var found = scanner.DataManager.SubnetIpRangeDevices.Select(d => d.IpAddress + " " + d.ChassisId.ToLowerInvariant()).OrderBy(t => t);
            Assert.Equal(new[] { "192.168.0.2 02:1b:1b:30:00:01", "192.168.0.3 02:1b:1b:40:00:01" }, found);
        }

        [Fact]
        public void ImplicitReadsGiveIm0AndTheRealIdentification()
        {
            var scanner = Connect();
            var processors = scanner.Processors;
            RunAndWait(processors.DcpProcessor, scanner.IdentifyDevices);
            CommunicationFilter ioOnly = d => d.NameOfStation == "io-1";
            RunAndWait(processors.EpmProcessor, () => processors.EpmProcessor.SendLookupRequests(ioOnly));
            RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(ioOnly, 0xF821, true, true));
            RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(ioOnly, 0xF000, true, false));
            RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(ioOnly, 0xAFF0, true, false));

            var io = scanner.DataManager.Devices.Single(d => d.NameOfStation == "io-1");
            Assert.Equal("IM-155-6", io.ImData.OrderID.Trim());
            Assert.Equal("IO0001", io.ImData.SerialNumber.Trim());
            var modules = io.ScannerModules.Select(m => m.SlotNumber + ":" + string.Join(",", m.Submodules.Select(s => s.SubslotNumber))).ToList();
            Assert.Equal(new[] { "0:1,32768,32769,32770", "1:1" }, modules);
        }

        [Fact]
        public void PdRealDataOfTheDevicesGivesTheirPortToPortConnections()
        {
            var scanner = Connect();
            var processors = scanner.Processors;
            RunAndWait(processors.DcpProcessor, scanner.IdentifyDevices);
            CommunicationFilter devices = d => !d.InterfaceRole.IsHandledLikeController();
            RunAndWait(processors.EpmProcessor, () => processors.EpmProcessor.SendLookupRequests(devices));
            RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0xF821, true, true));
            RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0xF841, true, false));

            // What DataManager.ChangePorts and AddDevices hand to the dispatcher, and what the
            // scan's end does: the topology's connections are built from the ports' neighbours.
            foreach (var read in scanner.DataManager.PdRealDataDict)
            {
                read.Key.ChangePorts(new List<IScannerPort>(), read.Value);
            }
            var topology = (Topology)scanner.DataManager.Topology;
            topology.AddDevices(scanner.DataManager.Devices);
            topology.IsTopologyReady = true;

            var io = scanner.DataManager.Devices.Single(d => d.NameOfStation == "io-1");
            Assert.Equal(new[] { "port-001 plc-1/port-001.plc-1", "port-002 02-1b-1b-40-00-01/port-001" },
                io.ScannerPorts.Select(p => p.PortID + " " + string.Join(",", p.ScannerRemotePoints.Select(r => r.RemoteNameOfStation + "/" + r.RemotePortID))));
            var links = topology.Connections.Select(c => c.DeviceA.ChassisId.ToLowerInvariant() + " " + c.PortA.PortID + " - " + c.DeviceB.ChassisId.ToLowerInvariant() + " " + c.PortB.PortID);
            Assert.Contains(links, l => l == "02:1b:1b:30:00:01 port-002 - 02:1b:1b:40:00:01 port-001" || l == "02:1b:1b:40:00:01 port-001 - 02:1b:1b:30:00:01 port-002");
        }

        [Fact]
        public void SnmpLldpDataOfTheDevicesGivesTheirPortToPortConnections()
        {
            var scanner = Connect();
            scanner.DataManager.InvokePortChange = change => change();
            var processors = scanner.Processors;
            RunAndWait(processors.DcpProcessor, scanner.IdentifyDevices);
            // What ReadTopologyPhase runs. The controller is walked as the merged device of the
            // controller phase, whose ItfTable entries Mono cannot make (no WeakEventManager<,>).
            RunAndWait(processors.SnmpProcessor, () => processors.SnmpProcessor.ReadTopology(d => true, SnmpActiveDevices.All));

            var io = scanner.DataManager.Devices.Single(d => d.NameOfStation == "io-1");
            Assert.Equal(new[] { "port-001.io-1 io-1 plc-1/port-001.plc-1", "port-002.io-1 io-1 02-1b-1b-40-00-01/port-001" },
                io.ScannerPorts.OrderBy(p => p.PortID).Select(Neighbours));
            var unnamed = scanner.DataManager.Devices.Single(d => d.NameOfStation == string.Empty);
            Assert.Equal(new[] { "port-001  io-1/port-002.io-1" }, unnamed.ScannerPorts.Select(Neighbours));
        }

        private static string Neighbours(IScannerPort port)
        {
            return port.PortID + " " + port.NameOfStation + " " + string.Join(",", port.ScannerRemotePoints.Select(r => r.RemoteNameOfStation + "/" + r.RemotePortID));
        }

        [Fact]
        public void CaptureFileHoldsTheFramesThatWereCaptured()
        {
            var scanner = Scanner.Value;
            var file = Path.Combine(Path.GetTempPath(), "scanner-capture-" + Guid.NewGuid() + ".pcap");
            try
            {
                var frames = Enumerable.Range(1, 3).Select(i => scanner.Processors.DcpProcessor.BuildDcpPacket("02:00:00:00:00:01", "02:1b:1b:30:00:0" + i,
                    LayerBuilder.BuildDcpSignalLayer(), PcapDotNet.Packets.Pn.PnioFrameId.Alarm)).ToList();

                scanner.CaptureController.StartCapture(file);
                frames.ForEach(scanner.CaptureController.CapturePacket);
                scanner.CaptureController.StopCapture();

                var readBack = NetworkScanner.ReadDumpFile(file).ToList();
                Assert.Equal(frames.Select(f => Convert.ToBase64String(f.Buffer)), readBack.Select(f => Convert.ToBase64String(f.Buffer)));
                Assert.False(scanner.CaptureController.IsCapturing);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PacketsAfterTheCaptureStoppedAreDropped()
        {
            // A controller of its own, so that no idle scanner joins the stand-in network.
            var file = Path.Combine(Path.GetTempPath(), "scanner-capture-" + Guid.NewGuid() + ".pcap");
            using (var communicator = LivePacketDevice.AllLocalMachine.First().Open(65536, PacketDeviceOpenAttributes.Promiscuous, 10))
            {
                try
                {
                    var controller = new PacketCaptureController(new PacketCommunicatorState { ConsumerCommunicator = communicator }, null);
                    var frame = new PcapDotNet.Packets.PacketBuilder(LayerBuilder.BuildEthernetLayer("02:00:00:00:00:01", "02:1b:1b:30:00:01"),
                        LayerBuilder.BuildPnLayer(PcapDotNet.Packets.Pn.PnioFrameId.Alarm), LayerBuilder.BuildDcpSignalLayer()).Build(DateTime.Now);

                    controller.StartCapture(file);
                    controller.StopCapture();
                    controller.CapturePacket(frame);

                    Assert.Empty(NetworkScanner.ReadDumpFile(file));
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void UnusedIpAddressIsNeverTheBroadcastAddress()
        {
            var free = new List<IScannerDevice>().FindUnusedIpAddress("192.168.0.254", "255.255.255.0", new List<string>());

            Assert.Null(free);
        }

        /// <summary>
        /// On-demand SNMP replies are added by the receive thread while the timer thread collects
        /// them: each reply is handed out once and none is lost.
        /// </summary>
        [Fact]
        public void SnmpRepliesCollectedWhileOthersArriveAreHandedOutOnce()
        {
            var table = new SnmpResponseTable();
            var packet = new PcapDotNet.Packets.PacketBuilder(LayerBuilder.BuildEthernetLayer("02:1b:1b:30:00:01", "02:00:00:00:00:01"),
                LayerBuilder.BuildPnLayer(PcapDotNet.Packets.Pn.PnioFrameId.Alarm), LayerBuilder.BuildDcpSignalLayer()).Build(DateTime.Now);
            var mac = packet.Ethernet.Source.ToString();
            const int count = 100000;
            var adder = new Thread(() =>
            {
                for (var i = 0; i < count; i++)
                {
                    table.Add(new SnmpResponseTableEntry(packet, null, "1.3.6.1"));
                }
            });

            var collected = 0;
            adder.Start();
            while (adder.IsAlive)
            {
                table.TryGetEntriesByOidAndMac(mac, "1.3.6.1", out var entries);
                collected += entries.Count;
            }
            adder.Join();
            table.TryGetEntriesByOidAndMac(mac, "1.3.6.1", out var rest);

            Assert.Equal(count, collected + rest.Count);
        }

        internal static NetworkScanner Connect()
        {
            return Connect(new OptionsManager(Path.GetTempPath()));
        }

        private static NetworkScanner Connect(OptionsManager options)
        {
            // Started outside the test's synchronization context, which would otherwise wait for
            // the receive loop to end.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                var scanner = new NetworkScanner(Dispatcher.CurrentDispatcher, options, new ScannerTopologyFactory(), null);
                scanner.Connect(LivePacketDevice.AllLocalMachine.First(), "02:00:00:00:00:01", "192.168.0.10", "255.255.255.0", "192.168.0.10", "0.0.0.0", null);
                return scanner;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// Starts a step and waits until its processor reports the exchange finished.
        /// </summary>
        internal static void RunAndWait(ProcessorBase processor, Action step)
        {
            using (var finished = new ManualResetEventSlim())
            {
                EventHandler handler = (s, e) => finished.Set();
                processor.CommunicationFinished += handler;
                step();
                Assert.True(finished.Wait(Timeout), processor.GetType().Name + " did not finish");
                processor.CommunicationFinished -= handler;
            }
        }
    }
}
