/*
 * Lists twelve states; Unknown comes first, so it has value 0 and is what default(PeStateEnum)
 * yields.
 */
namespace Dorroro.Domain.ProfiEnergy
{
    public enum PeStateEnum
    {
        Unknown,
        ReadyToOperate,
        EnergySaving,
        Switching,
        SleepMode,
        Disabled,
        Unclassified,
        Stable,
        EnergySavingSupported,
        EnergySavingNoSupported,
        StartEnergySaving,
        EnergySavingSleepMode
    }
}
