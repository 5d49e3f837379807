using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorroro.Domain;
using Dorroro.Domain.Api.Comparison;
using Dorroro.Domain.Enums;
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
        /// What TopologyComparisonManager does with the graphs of two TopologyViewModels (whose
        /// vertex handlers need WPF's WeakEventManager&lt;,&gt;, which Mono lacks): the vertices
        /// grouped by label, the links filed under both ends keyed by port number.
        /// </summary>
        private static TopologyViewModel Compare(Topology model, Topology comparable, IComparisonConfiguration configuration)
        {
            var comparison = new TopologyAdvancedComparisonFactory().Create();
            var result = new TaskCompletionSource<TopologyViewModel>();
            comparison.Callback = topology => result.SetResult(topology);
            comparison.SetConfiguration(configuration.Criteria, configuration.DevicesFromIpAddress, configuration.DevicesToIpAddress);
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
