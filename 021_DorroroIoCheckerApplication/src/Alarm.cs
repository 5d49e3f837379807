using Dorroro.Domain;

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// An alarm of the IO-tested device, copied from the <see cref="AlarmInfo"/> the controller reported.
    /// </summary>
    public class Alarm
    {
        public Alarm(AlarmInfo alarmInfo)
        {
            this.AlarmType = alarmInfo.AlarmType;
            this.AlarmPriority = alarmInfo.AlarmPriority;
            this.SlotNumber = alarmInfo.SlotNumber;
        }

        public int AlarmType { get; private set; }

        public int AlarmPriority { get; private set; }

        public int SlotNumber { get; private set; }
    }
}
