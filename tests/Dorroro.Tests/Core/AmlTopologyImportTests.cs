using System.IO;
using System.Linq;
using Dorroro.Core.TopologyImporters;
using Dorroro.Core.TopologyImporters.AML;
using Xunit;

namespace Dorroro.Tests.Core
{
    public class AmlTopologyImportTests
    {
        /// <summary>
        /// Relative path, resolved against the current directory of the test run.
        /// </summary>
        private static readonly string PlantFile = Path.Combine("Data", "Core", "Plant.aml");

        private static TopologyImportManager CreateImportManager()
        {
            return new TopologyImportManager(new TopologyDataProviders(new AmlDataProvider(null), null));
        }

        [Fact]
        public void ImportOfAmlExportGivesDevicesCableAndTags()
        {
            // The default filter applies here; compare the unfiltered import below.
            var result = CreateImportManager().GetCAxTopology(PlantFile);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            var topology = result.Value;
            Assert.Equal("Plant", topology.ProjectName);
            // Devices come in file order.
            Assert.Equal(new[] { "plc1", "io1" }, topology.DeviceCollection.Select(d => d.NameOfStation));

            var plc = topology.DeviceCollection[0];
            Assert.Equal(Dorroro.Domain.DeviceRole.Controller, plc.Role);
            Assert.Equal("6ES7 511-1AK02-0AB0", plc.ImRecord.OrderID);
            Assert.Equal(new[] { "X1 P1", "X1 P2" }, plc.Interfaces.Single().PortList.Select(p => p.PortID));

            // The IO device's port sits on its bus adapter; the cable reaches it there.
            var cable = topology.Connections.Single();
            Assert.Equal("X1 P1", cable.PortA.PortID);
            Assert.Equal("io1", cable.PortA.RemoteNameOfStation);
            Assert.Equal("plc1", cable.PortB.RemoteNameOfStation);

            var channel = topology.DeviceCollection[1].Modules.SelectMany(m => ((Dorroro.Domain.Module)m).Channels).Single();
            Assert.Equal("StartButton", channel.TagName);
            Assert.Equal("%I0.0", channel.LogicalAddress);
        }

        [Fact]
        public void UnfilteredImportKeepsDevicesWithoutInterface()
        {
            // Without the filter, the device that has no interface is kept too: 3 instead of 2.
            var result = CreateImportManager().GetCAxTopology(PlantFile, false);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            Assert.Equal(3, result.Value.DeviceCollection.Count);
        }

        [Fact]
        public void FileThatIsNoCaexFileFails()
        {
            // Failure is reported in the result rather than thrown.
            var result = CreateImportManager().GetCAxTopology(Path.Combine("Data", "Core", "Missing.aml"));

            Assert.False(result.IsSuccess);
            Assert.StartsWith("The topology could not be converted:", result.ErrorMessage);
        }
    }
}
