using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using Dorroro.Domain;
using Velteza.Common.Interfaces;
using Velteza.Oms.Domain;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// Keeps the live alarm list for the screen, adding new alarms and dropping those that a later
    /// message clears.
    /// </summary>
    public class AlarmLogger : IAlarmLogger
    {
        private Dispatcher dispatcher;
        private AlarmDecoder decoder;
        private object itemLock = new object();



        public AlarmLogger(ILanguageManager languageManager)
        {
            this.AlarmLogEntries = new SerializableCollection<IAlarmLogEntry>();
            this.decoder = new AlarmDecoder(languageManager);
            // Captures the dispatcher of the constructing thread, so the logger must be created on
            // the UI thread.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            // Lets WPF bindings read the collection under itemLock while changes come from the
            // dispatcher.
            BindingOperations.EnableCollectionSynchronization(this.AlarmLogEntries, this.itemLock);
        }





        public SerializableCollection<IAlarmLogEntry> AlarmLogEntries { get; set; }



        /// <summary>
        /// Logs the specified alarm info into the <see cref="AlarmLogEntry"/> collection on the UI thread.
        /// </summary>
        /// <param name="alarmInfo">The alarm info of the alarm to log.</param>
        /// <returns>The alarm view model.</returns>
        public AlarmLogEntry LogAlarm(AlarmInfo alarmInfo)
        {
            Alarm alarm = new Alarm(alarmInfo);
            AlarmDescription description = this.decoder.GetDescription(alarmInfo);
            AlarmLogEntry alarmViewModel = new AlarmLogEntry(alarm, description);

            // Invoke blocks the calling thread until the list has been updated, so the returned
            // entry is already in the list.
            this.dispatcher.Invoke(() =>
            {
                // Diagnosis and diagnosis-disappears alarms skip this block and are added only by
                // the check below.
                if (alarmViewModel.Alarm.AlarmType != (int)AlarmFrameIds.DiagnosisAlarm && alarmViewModel.Alarm.AlarmType != (int)AlarmFrameIds.DiagnosisDisappearsAlarm)
                {
                    // delete pull and wrong submodule alarms of the slot in case of a "plug alarm"
                    if (alarmViewModel.Alarm.AlarmType == (int)AlarmFrameIds.PlugAlarm)
                    {
                        // ToList copies the matches first because removing while enumerating the
                        // collection itself would throw.
                        var deviceActivePassivateAlarms = this.AlarmLogEntries.Where(p => p.SlotNumber == alarmViewModel.SlotNumber && (p.Type == (int)AlarmFrameIds.PullAlarm || p.Type == (int)AlarmFrameIds.PlugWrongSubmoduleAlarm)).ToList();
                        if (deviceActivePassivateAlarms.Any())
                        {
                            foreach (IAlarmLogEntry deviceActivePassivateAlarm in deviceActivePassivateAlarms)
                            {
                                this.AlarmLogEntries.Remove(deviceActivePassivateAlarm);
                            }
                        }
                    }
                    else
                    {
                        // add the entry to the list
                        this.AlarmLogEntries.Add(alarmViewModel);
                    }
                }

                // Adds anything not yet added except plug alarms, which only clear the slot and
                // are never listed.
                if (!this.AlarmLogEntries.Contains(alarmViewModel) && alarmViewModel.Alarm.AlarmType != (int)AlarmFrameIds.PlugAlarm)
                {
                    // add the entry to the list
                    this.AlarmLogEntries.Add(alarmViewModel);
                }
            });

            return alarmViewModel;
        }

        /// <summary>
        /// Logs the specified CPU log entry into the <see cref="AlarmLogEntry"/> collection on the UI thread.
        /// </summary>
        /// <param name="logEntry">The CPU log entry.</param>
        /// <returns>The CPU log entry view model.</returns>
        public CpuLogEntry LogEntry(OmsLogEntry logEntry)
        {
            CpuLogEntry cpuLogEntryViewModel = new CpuLogEntry(logEntry);

            // Controller entries are matched against existing entries by type, category, slot and
            // channel.
            this.dispatcher.Invoke(() =>
            {
                // check if an outgoing information refers to an already known alarm
                if (logEntry.IsOutgoing)
                {
                    // Removes only the first matching entry; other duplicates stay in the list.
                    IAlarmLogEntry existingAlarmLogEntry = this.AlarmLogEntries.FirstOrDefault(p => p.Type == cpuLogEntryViewModel.Type && p.Category == cpuLogEntryViewModel.Category && p.SlotNumber == cpuLogEntryViewModel.SlotNumber && p.ChannelNumber == cpuLogEntryViewModel.ChannelNumber);
                    if (existingAlarmLogEntry != null)
                    {
                        this.AlarmLogEntries.Remove(existingAlarmLogEntry);
                        // An outgoing entry that matches nothing is neither removed nor added.
                        return;
                    }
                }
                else if (!this.AlarmLogEntries.Any(p => p.Type == cpuLogEntryViewModel.Type && p.Category == cpuLogEntryViewModel.Category && p.SlotNumber == cpuLogEntryViewModel.LogEntry.SlotNumber && p.ChannelNumber == cpuLogEntryViewModel.ChannelNumber))
                {
                    // add the entry to the list
                    this.AlarmLogEntries.Add(cpuLogEntryViewModel);
                }
            });

            return cpuLogEntryViewModel;
        }

        /// <summary>
        /// Runs on the calling thread, not through the dispatcher as the logging methods do.
        /// </summary>
        public void Clear()
        {
            this.AlarmLogEntries.Clear();
        }
    }

}
