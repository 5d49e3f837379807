/*
 * Holds page, row and column counts for a topology map export.
 */
namespace Dorroro.Core.UnifiedExportManager.PDF
{
    public class TopologyMapSettings
    {
        public int NumberOfPages { get; set; }
        public int NumberOfRows { get; set; }
        public int NumberOfColumns { get; set; }
    }
}
