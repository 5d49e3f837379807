using System;
using System.IO;
using Dorroro.Common.Snapshots;
using Dorroro.Core;
using Dorroro.Core.Gsdml;
using Velteza.Services.Localization;
using Xunit;

namespace Dorroro.Tests.Core
{
    /// <summary>
    /// Topology files that the snapshot, configuration and comparison views load through
    /// TopologyManager.AddFile (Data/Domain).
    /// </summary>
    public class TopologyManagerTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Domain");

        [Fact]
        public void ReadableFileBecomesASnapshotAndAnUnreadableOneIsRefused()
        {
            var manager = new TopologyManager(new GsdmlManager(LanguageManager.Instance));

            var snapshot = manager.AddFile(new LoadTopologyFromFileArgs(Path.Combine(DataFolder, "line-topology.xml"), false, false));
            // An unreadable file gives null instead of throwing, and it is not added to
            // OfflineSnapshots.
            var broken = manager.AddFile(new LoadTopologyFromFileArgs(Path.Combine(DataFolder, "broken-topology.xml"), false, false));

            Assert.Null(broken);
            Assert.Equal(new[] { snapshot }, manager.OfflineSnapshots);
            Assert.True(snapshot.IsLoaded && snapshot.IsRemovable);
            Assert.NotEmpty(snapshot.Topology.DeviceCollection);
            // Removing the snapshot leaves OfflineSnapshots empty again.
            manager.RemoveFile(snapshot);
            Assert.Empty(manager.OfflineSnapshots);
        }
    }
}
