using Dorroro.Domain;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Dorroro.TopologyControl;
using Prism.Events;
using Xunit;

namespace Dorroro.Tests.GuiCommon
{
    public class ComparisonDataManagerTests
    {
        [Fact]
        public void StartsOnTheFirstSnapshotAndTheComparisonViewShowsTheSecond()
        {
            // Only the snapshot switching is exercised, so the second argument can be null.
            var manager = new ComparisonDataManager(new EventAggregator(), null);
            var first = new OfflineSnapshot("first.dor", false);
            var second = new OfflineSnapshot("second.dor", false);
            manager.FirstTopology = first;
            manager.SecondTopology = second;

            // Passing the manager's own ViewDetails selects the view it starts in, which shows
            // FirstTopology.
            manager.ChangeSnapshot(manager.ViewDetails);
            Assert.Same(first, manager.ActiveTopology);

            manager.ChangeSnapshot(ViewDetails.Comparison);
            Assert.Same(second, manager.ActiveTopology);
            Assert.NotNull(manager.ActiveTopologyHeader);
        }
    }
}
