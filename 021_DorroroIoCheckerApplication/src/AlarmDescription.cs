namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// The help text of one alarm type; the default instance has no text.
    /// </summary>
    public class AlarmDescription
    {
        public AlarmDescription()
        {
        }

        public AlarmDescription(int alarmType, string help)
        {
            this.AlarmType = alarmType;
            this.Help = help;
        }

        public int AlarmType { get; private set; }

        public string Help { get; private set; }
    }
}
