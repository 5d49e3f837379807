/*
 * Contract for a utilization record in which each figure comes in two forms, a plain one and one
 * with the Rt prefix. The figures are delay and backlog bounds, queue memory and sustainable
 * transmit utilization. Queue and sustainable transmit views each carry a visibility flag and a
 * UtilizationLevel.
 */
namespace Sinetplan.Domain.Network
{
    public interface IAnpUtilization
    {
        bool IsQueueVisible { get; set; }

        bool IsSustainableTxVisible { get; set; }

        bool IsRtQueueVisible { get; set; }

        bool IsRtSustainableTxVisible { get; set; }

        double DelayBound { get; set; }

        double BacklogBound { get; set; }

        double QueueMemoryUtilization { get; set; }

        double SustainableTxUtilization { get; set; }

        double RtDelayBound { get; set; }

        double RtBacklogBound { get; set; }

        double RtQueueMemoryUtilization { get; set; }

        double RtSustainableTxUtilization { get; set; }

        /// <summary>
        /// The four UtilizationLevel properties match the four utilization values, not the delay or
        /// backlog bounds.
        /// </summary>
        UtilizationLevel QueueUtilizationLevel { get; set; }

        UtilizationLevel RtQueueUtilizationLevel { get; set; }

        UtilizationLevel SustainableTxUtilizationLevel { get; set; }

        UtilizationLevel RtSustainableTxUtilizationLevel { get; set; }

        void Clear();
    }
}
