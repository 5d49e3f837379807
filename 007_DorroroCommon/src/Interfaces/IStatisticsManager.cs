using Dorroro.Common.Statistics.Base;
using System.Runtime.CompilerServices;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Manages database backup and retrieval of service and communication counters.
    /// </summary>
    public interface IStatisticsManager
    {
        /// <summary>
        /// Gets the name of the statistics backup file (without path)
        /// </summary>
        string StatisticsFileName { get; }

        /// <summary>
        /// Gets the full path and file name of the statistics file.
        /// </summary>
        string StatisticsFilePath { get; }

        /// <summary>
        /// Gets the current records.
        /// </summary>
        DorroroStatistics CurrentRunRecords { get; }

        /// <summary>
        /// Increments a record with the given key.
        /// </summary>
        /// <param name="recordKey">The record key to increment.</param>
        /// <param name="callerFilePath">The full file name of the callee (or file where this method is called from). This is automatically set by the compiler.</param>
        /// <param name="callerMethodName">The method name of the callee (or method where this method is called from). This is automatically set by the compiler.</param>
        void IncrementStatisticsRecord(string recordKey, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMethodName = "");

        /// <summary>
        /// Saves the records from the current run into the backup file.
        /// </summary>
        void SaveStatisticsRecordsFromCurrentRun();
    }
}
