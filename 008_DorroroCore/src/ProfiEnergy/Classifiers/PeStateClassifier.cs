/*
 * Turns a pair of PROFIenergy mode IDs, source and destination, into a localized state
 * description, or into a failure message when no rule fits.
 */
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Classifiers;

internal class PeStateClassifier
{
    /// <summary>
    /// Rules are tried in order and the first match wins. Two manufacturer-specific modes with
    /// different values, say 3 to 5, give the moving-to-energy-saving text formatted with 5; equal
    /// values, 5 and 5, give the energy-saving text with 5. A ready-to-operate source going to a
    /// manufacturer-specific mode also counts as moving when the values differ. Pairs that no rule
    /// covers, such as sleep to sleep, fail.
    /// </summary>
    public Result<string> Classify(PeModeId source, PeModeId destination)
    {
        if (source.IsPeReadyToOperate && destination.IsPeReadyToOperate)
        {
            return Result.Ok<string>(Properties.Resources.Msg_DorroroCore_ProfiEnergy_State_ReadyToOperate);
        }
        if (source.IsPeEnergySavingDisabled &&
            destination.IsPeEnergySavingDisabled)
        {
            return Result.Ok<string>(Properties.Resources.Msg_DorroroCore_ProfiEnergy_State_PeDisabled);
        }
        if ((source.IsManufacturerSpecific || source.IsPeReadyToOperate) &&
            destination.IsManufacturerSpecific &&
            source.Value != destination.Value)
        {
            return Result.Ok(string.Format(Properties.Resources.Msg_DorroroCore_ProfiEnergy_State_MovingToEnergySavingMode, destination.Value));
        }
        if (source.IsManufacturerSpecific && destination.IsManufacturerSpecific &&
            (source.Value == destination.Value))
        {
            return Result.Ok(string.Format(Properties.Resources.Msg_DorroroCore_ProfiEnergy_State_EnergySavingMode, destination.Value));
        }
        if ((source.IsManufacturerSpecific || source.IsPeSleepModeWol) && destination.IsPeReadyToOperate)
        {
            return Result.Ok<string>(Properties.Resources.Msg_DorroroCore_ProfiEnergy_State_MovingToReadyToOperate);
        }
        if (source.IsPeReadyToOperate && destination.IsPeSleepModeWol)
        {
            return Result.Ok<string>(Properties.Resources.Msg_DorroroCore_ProfiEnergy_State_MovingToSleepMode);
        }

        return Result.Fail<string>(Properties.Resources.Msg_DorroroCore_ProfiEnergy_State_UnableToClassify);
    }
}
