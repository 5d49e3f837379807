namespace Dorroro.Core.UnifiedExportManager
{
    using System;
    using Dorroro.Common.ExportManager;
    using Dorroro.Common.Interfaces;
    using Dorroro.Common.Logging;
    using Velteza.Common.Base;

    /// <summary>
    /// Runs the exports of the unified export dialog with the exporters of this folder.
    /// </summary>
    public class UnifiedExportManager : IUnifiedExportManager
    {
        private readonly TopologyToXmlExporter topologyToXmlExporter = new TopologyToXmlExporter();

        /// <summary>
        /// A settings object without a topology writes no file and fails; a write error is logged
        /// and returned as a failed result.
        /// </summary>
        public Result ExportTopologyToXml(ExportSettings settings)
        {
            if (settings.Topology == null)
            {
                return Result.Fail("No topology to export.");
            }

            try
            {
                this.topologyToXmlExporter.Export(settings);
                return Result.Ok();
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                return Result.Fail(ex.Message);
            }
        }
    }
}
