/*
 * Carries the ExportState of an export to handlers; it is set once at construction.
 */
namespace Dorroro.Common.Events
{
    public class ExportStateEventArgs
    {
        public ExportStateEventArgs(ExportState status)
        {
            this.State = status;
        }

        public ExportState State { get; private set; }
    }
}
