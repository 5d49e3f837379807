namespace Dorroro.Core.UnifiedExportManager
{
    using Dorroro.Common.ExportManager;

    /// <summary>
    /// Simple exporter that serializes the topology.
    /// </summary>
    public class TopologyToXmlExporter
    {
        /// <summary>
        /// The current export settings.
        /// </summary>
        private ExportSettings currentSettings;

        public void Export(ExportSettings settings)
        {
            this.currentSettings = settings;
            // With no topology nothing is written and no file is created.
            this.currentSettings.Topology?.Serialize(this.currentSettings.Path);
        }
    }
}
