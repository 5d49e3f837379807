using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorroro.Domain;
using Dorroro.Domain.Api.Comparison;
using Dorroro.Domain.Enums;
using Dorroro.Gui.Modules.ComparisonModule.ViewModels;
using Dorroro.TopologyControl.Comparison;
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.TopologyControl.DeviceEncapsulations;
using Dorroro.TopologyControl.Enums;
using Dorroro.TopologyControl.ViewModels;
using Xunit;

namespace Dorroro.Tests.Comparison
{
    /// <summary>
    /// The topology comparison that the comparison API (TopologyComparisonManager) runs, on two
    /// copies of the line snapshot of Data/Domain.
    /// </summary>
    public class TopologyComparisonTests
    {
        private static readonly string Snapshot = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "Domain", "line-topology.xml");

        [Fact]
        public void ComparisonMarksTheDeviceWhoseAddressDiffersAndMatchesTheOthers()
        {
            var changed = Topology.Deserialize(Snapshot);
            changed.DeviceCollection.Single(d => d.NameOfStation == "et200sp-2").IPAddress = "192.168.0.99";

            var configuration = new ComparisonConfiguration { Criteria = ComparisonCriteriaEnum.Name | ComparisonCriteriaEnum.IpAddress | ComparisonCriteriaEnum.Connections };
            var result = Compare(Topology.Deserialize(Snapshot), changed, configuration);

            var devices = result.Graph.Vertices.Select(v => v.DeviceData).ToList();
            Assert.Equal(new[] { "et200sp-1", "et200sp-2", "plc-1" }, devices.Where(d => d.ComparisonState == ComparisonDeviceEnum.Both).Select(d => d.Device.NameOfStation).OrderBy(n => n));
            Assert.Equal(new[] { "et200sp-2 ShowDifferences DifferentIpAddress" }, devices.Where(d => d.DifferenceState != DifferenceStateEnum.Identical)
                .Select(d => d.Device.NameOfStation + " " + d.DifferenceState + " " + d.DifferenceType));
            Assert.All(result.Graph.Edges, e => Assert.Equal(ComparisonDeviceEnum.Both, e.ComparisonState));
        }

        /// <summary>
        /// The comparison view's job with the configuration its data manager starts with: the
        /// renamed device and the device whose module changed are marked, and the module
        /// comparison of that device's slot gives the module as differing.
        /// </summary>
        [Fact]
        public void RenamedDeviceAndChangedModuleAreMarkedInTheComparisonAndTheModuleComparison()
        {
            var first = Topology.Deserialize(Snapshot);
            var second = Topology.Deserialize(Snapshot);
            second.DeviceCollection.Single(d => d.NameOfStation == "et200sp-2").NameOfStation = "et200sp-9";
            var changedModule = second.DeviceCollection.Single(d => d.NameOfStation == "et200sp-1").Modules.Single();
            changedModule.OrderNumber = "6ES7 132-6BF00-0BA0";

            var result = Compare(first, second, new ComparisonConfiguration());

            var devices = result.Graph.Vertices.Select(v => v.DeviceData).ToList();
            Assert.All(devices, d => Assert.Equal(ComparisonDeviceEnum.Both, d.ComparisonState));
            Assert.Equal(new[] { "et200sp-1 DifferentModules", "et200sp-2 DifferentName" }, devices.Where(d => d.DifferenceType != DifferenceTypeEnum.None)
                .Select(d => d.Device.NameOfStation + " " + d.DifferenceType).OrderBy(t => t));
            var module = new ModuleViewModel(first.DeviceCollection.Single(d => d.NameOfStation == "et200sp-1").Modules.Single(), changedModule);
            Assert.Equal(ModuleDifferenceTypeEnum.DifferentOrderNumber, module.Differences);
        }

        /// <summary>
        /// A device without modules in the first topology and with its module in the second is
        /// marked as having different modules.
        /// </summary>
        [Fact]
        public void DeviceWithoutModulesAgainstTheSameDeviceWithAModuleIsMarked()
        {
            var first = Topology.Deserialize(Snapshot);
            first.DeviceCollection.Single(d => d.NameOfStation == "et200sp-1").Modules.Clear();

            var result = Compare(first, Topology.Deserialize(Snapshot), new ComparisonConfiguration());

            Assert.Equal(new[] { "et200sp-1 DifferentModules" }, result.Graph.Vertices.Select(v => v.DeviceData).Where(d => d.DifferenceType != DifferenceTypeEnum.None)
                .Select(d => d.Device.NameOfStation + " " + d.DifferenceType));
        }

        /// <summary>
        /// A device whose I&amp;M data holds no order ID, compared at the default criteria (order
        /// number among them), counts as having an empty one.
        /// </summary>
        [Fact]
        public void DeviceWithoutOrderIdIsComparedAtTheDefaultCriteria()
        {
            var second = Topology.Deserialize(Snapshot);
            second.DeviceCollection.Single(d => d.NameOfStation == "et200sp-2").IMRecord.OrderID = null;

            var result = Compare(Topology.Deserialize(Snapshot), second, new ComparisonConfiguration());

            Assert.NotNull(result);
            Assert.All(result.Graph.Vertices, v => Assert.Equal(DifferenceTypeEnum.None, v.DeviceData.DifferenceType));
        }

        /// <summary>
        /// The commissioning view's job (ConfigurationTopologyControlViewModel, which needs WPF):
        /// its comparison of the online topology (model) with the planned one, at the comparison's
        /// own criteria, pairs each device found in both; the pairs give the devices to name and
        /// the planned names to set.
        /// </summary>
        [Fact]
        public void PlannedTopologyAgainstTheOnlineOneGivesTheDevicesToNameAndTheirNames()
        {
            var online = Topology.Deserialize(Snapshot);
            foreach (var device in online.DeviceCollection)
            {
                device.NameOfStation = string.Empty;
            }

            var result = Compare(online, Topology.Deserialize(Snapshot), null);

            var names = result.Graph.Vertices.Where(v => v.DeviceData.ComparisonState == ComparisonDeviceEnum.InModel && v.ModelVertex.DeviceData.Device.IsDcpEditable)
                .Select(v => v.ModelVertex.DeviceData.Device.ChassisId + " " + v.ComparisonVertex.DeviceData.Device.NameOfStation).OrderBy(t => t);
            Assert.Equal(new[] { "00:1b:1b:00:00:01 plc-1", "00:1b:1b:00:00:02 et200sp-1", "00:1b:1b:00:00:03 et200sp-2" }, names);
        }

        /// <summary>
        /// The comparison view's helper ranks the candidates for a linked device: the same device
        /// of the same line comes before the same device of a line whose controller differs.
        /// </summary>
        [Fact]
        public void CandidateLinkedAsTheSelectedDeviceIsRankedFirst()
        {
            System.Func<Topology, DorroroVertex> station = t => Graph(t).Item1.Values.SelectMany(v => v).Single(v => v.DeviceData.Device.NameOfStation == "et200sp-2");
            var otherLine = Topology.Deserialize(Snapshot);
            otherLine.DeviceCollection.Single(d => d.NameOfStation == "plc-1").DeviceID = 790;
            var sameLineMatch = station(Topology.Deserialize(Snapshot));
            var otherLineMatch = station(otherLine);

            var ordered = new TopologyComparison().OrderPossibleMatches(station(Topology.Deserialize(Snapshot)), new[] { sameLineMatch, otherLineMatch });

            Assert.Equal(new[] { sameLineMatch, otherLineMatch }, ordered);
        }

        /// <summary>
        /// What TopologyComparisonManager does with the graphs of two TopologyViewModels (whose
        /// vertex handlers need WPF's WeakEventManager&lt;,&gt;, which Mono lacks): the vertices
        /// grouped by label, the links filed under both ends keyed by port number.
        /// </summary>
        private static TopologyViewModel Compare(Topology model, Topology comparable, IComparisonConfiguration configuration)
        {
            var comparison = new TopologyAdvancedComparisonFactory().Create();
            var result = new TaskCompletionSource<TopologyViewModel>();
            comparison.Callback = topology => result.SetResult(topology);
            if (configuration != null)
            {
                comparison.SetConfiguration(configuration.Criteria, configuration.DevicesFromIpAddress, configuration.DevicesToIpAddress);
            }
            var a = Graph(model);
            var b = Graph(comparable);
            comparison.CreateTopologyWithChanges(a.Item1, a.Item2, b.Item1, b.Item2, false);
            Assert.True(result.Task.Wait(20000), "the comparison did not finish");
            return result.Task.Result;
        }

        private static System.Tuple<IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>>, IList<DorroroEdge>> Graph(Topology topology)
        {
            var vertices = topology.DeviceCollection.ToDictionary(d => d, d => new DorroroVertex(new DeviceData(d, false, false, topology)));
            var edges = topology.Connections.Select(c => new DorroroEdge(vertices[c.DeviceA], vertices[c.DeviceA].DeviceData.PortDataDict[c.PortA],
                vertices[c.DeviceB], vertices[c.DeviceB].DeviceData.PortDataDict[c.PortB])).ToList<DorroroEdge>();
            foreach (var edge in edges)
            {
                edge.Source.Edges.Add(edge.SourcePortIndex, edge);
                edge.ReversedEdge.IsReversed = true;
                edge.Target.Edges.Add(edge.TargetPortIndex, edge.ReversedEdge);
                edge.Original = edge;
            }
            IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> matches = vertices.Values.GroupBy(v => v.Label)
                .ToDictionary(g => g.Key, g => new ObservableCollection<DorroroVertex>(g));
            return System.Tuple.Create(matches, (IList<DorroroEdge>)edges);
        }
    }
}
