/*
 * Presents one decoded alarm as a row in the alarm log, taking slot, type and priority from the
 * Alarm and the text from its AlarmDescription.
 */
using System;
using Dorroro.Domain;

namespace Dorroro.IoCheckerApplication
{

    public class AlarmLogEntry : IAlarmLogEntry
    {
        public AlarmLogEntry(Alarm alarm, AlarmDescription description)
        {
            this.Alarm = alarm;
            // Local time at construction, which for AlarmLogger is when LogAlarm is called, not a
            // time carried by the alarm itself.
            this.TimeStamp = DateTime.Now;
            this.AlarmDescription = description;
        }


        public Alarm Alarm { get; private set; }

        public AlarmDescription AlarmDescription { get; private set; }

        /// <summary>
        /// Gets the timestamp of this alarm.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        public DateTime TimeStamp { get; private set; }

        public string Description
        {
            get { return this.AlarmDescription.Help; }
        }

        public int SlotNumber
        {
            get { return this.Alarm.SlotNumber; }
        }

        public int ChannelNumber
        {
            // Fixed at 0x8000 for every alarm. AlarmLogger removes an entry for an outgoing CPU
            // message only when type, category, slot and channel all match, so this entry matches
            // only a message whose channel is 0x8000.
            get { return 0x8000; }
        }

        public int Type
        {
            get { return this.Alarm.AlarmType; }
        }

        public int Category
        {
            get { return this.Alarm.AlarmPriority; }
        }
    }
}
