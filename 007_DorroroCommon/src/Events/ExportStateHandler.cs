/*
 * Defines the export stages and the handler signature that receives them.
 */
namespace Dorroro.Common.Events
{
    public enum ExportState
    {
        CollectingData,

        ExportingData,

        Finished
    }

    public delegate void ExportStateHandler(object sender, ExportStateEventArgs e);
}
