/*
 * Presents one CPU log message as a row in the alarm log, passing its description, slot, channel,
 * type and category straight through from the wrapped OmsLogEntry. AlarmLogger compares type,
 * category, slot and channel to pair an outgoing message with an existing row.
 */
using System;
using Dorroro.Domain;
using Dorroro.IoCheckerApplication.Properties;
using Velteza.Common.Interfaces;
using Velteza.Oms.Domain;

namespace Dorroro.IoCheckerApplication
{

    public class CpuLogEntry : IAlarmLogEntry
    {
        public CpuLogEntry(OmsLogEntry logEntry)
        {
            this.LogEntry = logEntry;
            // Local time when the wrapper is built; it is not taken from the wrapped log entry.
            this.TimeStamp = DateTime.Now;
        }


        public OmsLogEntry LogEntry { get; private set; }

        public string Description
        {
            get
            {
                return this.LogEntry.Description;
                    }
        }

        public int SlotNumber
        {
            get { return this.LogEntry.SlotNumber; }
        }

        public int ChannelNumber
        {
            get { return this.LogEntry.ChannelNumber; }
        }

        /// <summary>
        /// Gets the timestamp of this information.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        public DateTime TimeStamp { get; private set; }

        /// <summary>
        /// AlarmLogger compares Type and Category with alarm rows too, where Category holds the
        /// alarm priority, so a CPU message can remove an AlarmLogEntry when all four values agree.
        /// </summary>
        public int Type
        {
            get { return this.LogEntry.Type; }
        }

        public int Category
        {
            get { return this.LogEntry.Category; }
        }
    }
}
