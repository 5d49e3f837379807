/*
 * Keeps named usage counters in memory and persists them to Statistics.xml under a given folder.
 * On construction any existing file is read back, so counts resume from the last save;
 * IncrementStatisticsRecord adds to them and SaveStatisticsRecordsFromCurrentRun writes the whole
 * set back over the file. Both public operations take the same lock, so increments from several
 * threads are not lost and a save does not run in the middle of an increment.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Common.Statistics.Base;
using Velteza.Common.Base;
using Velteza.Services.Xml;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Dorroro.Common.Statistics
{
    public class StatisticsManager : IStatisticsManager
    {
        private DorroroStatistics currentRunRecords;
        
        private object statisticsLock = new object();

        public string StatisticsFileName { get; private set; } = "Statistics.xml";
        
        public StatisticsManager(string path)
        {
            StatisticsFilePath = Path.Combine(path, StatisticsFileName);
            // The path must be set first, because the load reads StatisticsFilePath; a missing or
            // unreadable file yields an empty set instead of an error.
            currentRunRecords = OffsetCurrentRunStatistics();
        }

        public string StatisticsFilePath { get; private set; }

        public DorroroStatistics CurrentRunRecords => currentRunRecords;

        /// <summary>
        /// The compiler fills in the caller details, and they are used only in the log message for
        /// an empty key.
        /// </summary>
        public void IncrementStatisticsRecord(string recordKey, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMethodName = "")
        {
            lock (statisticsLock)
            {
                if (string.IsNullOrEmpty(recordKey))
                {
                    string message = "StatisticsManager.IncrementStatisticsRecord called with null/empty recordKey parameter from " +
                        $"{callerMethodName} at {callerFilePath}";
                    DorroroLogger.Error(message);
                    return;
                }

                // Keys match by exact, case-sensitive comparison, so "Scan" and "scan" are
                // separate counters; a new key starts at 1.
                var associatedStatisticsRecord = currentRunRecords.GeneralStatisticsRecords.FirstOrDefault(r => string.Equals(r.Key, recordKey));
                if (associatedStatisticsRecord == null)
                {
                    associatedStatisticsRecord = new StatisticsRecord(recordKey, 1);
                    currentRunRecords.GeneralStatisticsRecords.Add(associatedStatisticsRecord);
                }
                else
                {
                    // The count saturates: at 4294967295 it stays there instead of wrapping to 0.
                    if (associatedStatisticsRecord.Value != uint.MaxValue)
                        ++associatedStatisticsRecord.Value;
                }
            }
        }

        public void SaveStatisticsRecordsFromCurrentRun()
        {
            lock (statisticsLock)
            {
                if (string.IsNullOrEmpty(StatisticsFilePath))
                {
                    string message = "StatisticsManager.StatisticsFilePath is null/empty";
                    DorroroLogger.Error(message);
                    return;
                }

                var result = XmlService.Serialize<DorroroStatistics>(currentRunRecords, StatisticsFilePath, new XmlOptions());
                if (result.IsFailure)
                {
                    DorroroLogger.Error(result.ErrorMessage);
                }
            }
        }

        private DorroroStatistics OffsetCurrentRunStatistics()
        {
            lock (statisticsLock)
            {
                if (!File.Exists(StatisticsFilePath))
                    return new DorroroStatistics();

                var result = XmlService.Deserialize<DorroroStatistics>(StatisticsFilePath);
                return result.IsSuccess ? result.Value : new DorroroStatistics();
            }
        }
    }
}
