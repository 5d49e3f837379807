using System.IO;
using System.Linq;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Helpers;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Gui.Modules.TopologyModule.DataManagement;
using Dorroro.Gui.Modules.TopologyModule.ViewModels;
using Dorroro.TopologyControl.ArDomainManagement;
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.TopologyControl.DeviceEncapsulations;
using Prism.Events;
using Xunit;

namespace Dorroro.Tests.TopologyViews
{
    /// <summary>
    /// The online topology control's view model. The graph it shows is built by TopologyViewModel,
    /// which needs WPF's WeakEventManager&lt;,&gt; (not in Mono): the vertices are made here as it
    /// makes those of an online topology.
    /// </summary>
    public class TopologyViewTests
    {
        private static readonly string Snapshot = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "Domain", "line-topology.xml");

        [Fact]
        public void DeviceDoubleClickSelectsTheDeviceAndOpensItsConfigurationButNotForADetectedSwitch()
        {
            var aggregator = new EventAggregator();
            var selected = new SelectedDeviceHelper(aggregator);
            IPnInterfaceBase configured = null;
            aggregator.GetEvent<ConfigureDeviceEvent>().Subscribe(d => configured = d);
            // The dependencies this command does not use are passed as null.
            var view = new OnlineTopologyControlViewModel(aggregator, null, null, null, null, null, null, new DataManager(), null, new ArDomainManager());
            var topology = Topology.Deserialize(Snapshot);
            var io = topology.DeviceCollection.Single(d => d.NameOfStation == "et200sp-2");

            view.HighlightedVertex = new DorroroVertex(new DeviceData(io, false, true, topology));
            view.DeviceDoubleClickCommand.Execute(null);

            Assert.Same(io, selected.SelectedDevice);
            Assert.Same(io, configured);

            // Reset so that the second double click can be told apart from the first.
            configured = null;
            // With this DeviceID, the double click must raise no ConfigureDeviceEvent.
            io.DeviceID = 2147483646;
            view.HighlightedVertex = new DorroroVertex(new DeviceData(io, false, true, topology));
            view.DeviceDoubleClickCommand.Execute(null);
            Assert.Null(configured);
        }

        /// <summary>
        /// A data manager stub whose Refresh always reports success.
        /// </summary>
        private class DataManager : IOnlineTopologyDataManager
        {
            public DeviceDetailsViewModel DeviceDetailsVm { get; set; }
            public DeviceListViewModel DeviceListVm { get; set; }
            public bool IsTopologyWaiting { get; set; }
            public bool Refresh() => true;
            public void SubscribeEvents() { }
            public void UnsubscribeEvents() { }
        }
    }
}
