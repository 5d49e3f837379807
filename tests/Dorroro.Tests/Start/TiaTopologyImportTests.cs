using System.IO;
using System.Linq;
using System.Threading;
using Dorroro.Core.TopologyImporters;
using Dorroro.Core.TopologyImporters.AML;
using Dorroro.Domain;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The TIA Portal project provider of the topology importers (over the TIA Portal stand-in):
    /// stations with their controller module's name, role, order number and firmware, ports in
    /// their position order, and the cable between two ports.
    /// </summary>
    public class TiaTopologyImportTests
    {
        private static readonly string LineProject = Path.Combine("Data", "Start", "Line.ap14");

        [Fact]
        public void TiaProjectGivesStationsPortsAndCable()
        {
            var provider = new TopologyDataProviders(new AmlDataProvider(null), null).GetProvider("CAxDataProvider");

            var result = provider.GetTopology(LineProject, CancellationToken.None);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            var topology = result.Value;
            Assert.Equal("Line", topology.ProjectName);
            var plc = (Device)topology.DeviceCollection[0];
            var station = (Device)topology.DeviceCollection[1];
            // A station without a controller module keeps the device name.
            Assert.Equal(new[] { "plc1", "IO device_1" }, new[] { plc.DeviceName, station.DeviceName });
            Assert.Equal(DeviceRole.Controller, plc.Role);
            Assert.Equal(DeviceRole.Device, station.Role);
            Assert.Equal("6ES7 511-1AK02-0AB0", plc.ImRecord.OrderID);
            Assert.Equal("V2.8", plc.ImRecord.SoftwareRevision);
            Assert.Equal("192.168.0.2", station.IpAddress);
            Assert.Equal(new[] { "P1", "P2" }, plc.Interfaces.Single().PortList.Select(p => p.PortID));

            var cable = topology.Connections.Single();
            Assert.Equal("P1", cable.PortA.PortID);
            Assert.Equal("P1", cable.PortA.RemotePortID);
            Assert.Same(station.Interfaces.Single().PortList.Single(), cable.PortB);
            Assert.Equal("P1", cable.PortB.RemotePortID);
        }

        [Fact]
        public void MissingProjectFails()
        {
            var provider = new TopologyDataProviders(new AmlDataProvider(null), null).GetProvider("CAxDataProvider");

            Assert.True(provider.GetTopology(Path.Combine("Data", "Start", "Missing.ap14"), CancellationToken.None).IsFailure);
        }
    }
}
