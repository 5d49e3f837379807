namespace Velteza.Oms.Domain
{
    /// <summary>
    /// Alarm types of PROFINET alarm frames, as far as the IO check tells them apart.
    /// </summary>
    public enum AlarmFrameIds
    {
        DiagnosisAlarm = 1,
        PullAlarm = 3,
        PlugAlarm = 4,
        PlugWrongSubmoduleAlarm = 10,
        DiagnosisDisappearsAlarm = 12,
    }
}
