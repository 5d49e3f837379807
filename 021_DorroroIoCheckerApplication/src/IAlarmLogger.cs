/*
 * Declares an alarm logger: it builds alarm and CPU log entries from alarm info and OMS log
 * entries, and exposes a settable entry collection.
 */
using Dorroro.Domain;
using Velteza.Oms.Domain;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Dorroro.IoCheckerApplication
{
    public interface IAlarmLogger
    {
        SerializableCollection<IAlarmLogEntry> AlarmLogEntries { get; set; }

        /// <summary>
        /// Both logging methods return the entry they create, typed as a concrete class rather than
        /// the collection's IAlarmLogEntry.
        /// </summary>
        AlarmLogEntry LogAlarm(AlarmInfo alarmInfo);

        CpuLogEntry LogEntry(OmsLogEntry logEntry);

        void Clear();
    }
}
