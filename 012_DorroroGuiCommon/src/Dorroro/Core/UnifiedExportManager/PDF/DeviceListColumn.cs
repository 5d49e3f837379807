/*
 * Column definition for a device list: header text, minimum width and a property path string.
 */
namespace Dorroro.Core.UnifiedExportManager.PDF
{
    internal class DeviceListColumn
    {
        public string Header { get; set; }
        public double MinWidth { get; set; }
        public string PropertyPath { get; set; }
    }
}
