using System;
using System.IO;
using System.Linq;
using Dorroro.Domain;
using Xunit;

namespace Dorroro.Tests.Domain
{
    public class TopologySnapshotTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Domain");

        [Fact]
        public void SnapshotIsWrittenAndReadBackEqual()
        {
            var topology = Topology.Deserialize(Path.Combine(DataFolder, "line-topology.xml"));
            var file = Path.GetTempFileName();
            try
            {
                topology.Serialize(file);
                var readBack = Topology.Deserialize(file);

                // Describe covers names, MACs, addresses, IDs, ports with their neighbour data,
                // modules and connections. Equal text means the round trip lost none of these.
                Assert.Equal(Describe(topology), Describe(readBack));
                Assert.Equal(3, readBack.DeviceCollection.Count);
                Assert.Equal("DI 8x24VDC", readBack.DeviceCollection[1].Modules.Single().Submodules.Single().Name);
            }
            finally
            {
                // GetTempFileName creates the file, so it is deleted even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void ConnectionsAreRebuiltFromTheNeighbourData()
        {
            var topology = Topology.Deserialize(Path.Combine(DataFolder, "line-topology.xml"));

            var links = topology.Connections.Select(c => c.DeviceA.NameOfStation + ":" + c.PortA.PortID + "-" + c.DeviceB.NameOfStation + ":" + c.PortB.PortID).ToList();

            // Each link appears once, with its two ends and its order taken from the neighbour
            // data.
            Assert.Equal(new[] { "plc-1:port-001-et200sp-1:port-001", "et200sp-1:port-002-et200sp-2:port-001" }, links);
        }

        [Fact]
        public void ALinkStoredFromTheNewNeighboursSideSurvivesTheReplacement()
        {
            var device = new Device { NameOfStation = "et200sp-1", DeviceID = 0x0313 };
            var unmanagedSwitch = new Device { NameOfStation = "Unmanaged switch_1", DeviceID = 2147483646 };
            var port = new Port { PortID = "port-001" };
            var switchPort = new Port { PortID = "port-001" };
            device.AddPort(port);
            unmanagedSwitch.AddPort(switchPort);
            var connections = new ConnectionList();
            // The link is stored with the switch as side A.
            connections.Add(new Connection(unmanagedSwitch, device, switchPort, port));

            // The device is passed first, the reverse of the stored order.
            connections.ReplaceConnections(device, port, unmanagedSwitch, switchPort);

            // Exactly one connection may join the two ports afterwards, so the reversed order must
            // not add a second one.
            Assert.Single(connections.Connections, c => c.ContainsPort(port) && c.ContainsPort(switchPort));
        }

        [Fact]
        public void PortsGoIntoTheFirstInterface()
        {
            var topology = Topology.Deserialize(Path.Combine(DataFolder, "line-topology.xml"));
            var device = new Device();
            var port = new Port { PortID = "port-001" };
            device.AddPort(port);

            Assert.Equal(2, topology.DeviceCollection[1].Interfaces.Single().PortList.Count);
            // A device created with no interface still ends up with one interface that holds the
            // port.
            Assert.Same(port, device.Interfaces.Single().PortList.Single());
        }

        [Fact]
        public void BrokenSnapshotIsRefused()
        {
            // Deserialize throws here, whereas TopologyManager.AddFile returns null for the same
            // file.
            Assert.Throws<InvalidOperationException>(() => Topology.Deserialize(Path.Combine(DataFolder, "broken-topology.xml")));
        }

        [Theory]
        [InlineData("00-1B-1B-00-00-02", "et200sp-1")]
        [InlineData("00:1b:1b:00:00:03", "et200sp-2")]
        [InlineData("00:1b:1b:00:00:09", null)]
        public void DevicesAreFoundByMacInEitherNotation(string mac, string expectedName)
        {
            var topology = Topology.Deserialize(Path.Combine(DataFolder, "line-topology.xml"));

            // The lookup ignores dash or colon notation and letter case. An unknown MAC gives
            // null.
            Assert.Equal(expectedName, topology.GetDeviceByMac(mac)?.NameOfStation);
        }

        private static string Describe(Topology topology)
        {
            var devices = topology.DeviceCollection.Select(d => string.Join("|", d.NameOfStation, d.ChassisId, d.IPAddress, d.DeviceID,
                string.Join(",", d.PortList.Select(p => p.PortID + ">" + p.RemoteMAC + "/" + p.RemotePortID)),
                string.Join(",", d.Modules.Select(m => m.ModuleName + "@" + m.ModuleIndex + ":" + m.Submodules.Count))));
            var links = topology.Connections.Select(c => c.PortA.PortID + "-" + c.PortB.PortID);
            return string.Join("\n", devices.Concat(links));
        }
    }
}
