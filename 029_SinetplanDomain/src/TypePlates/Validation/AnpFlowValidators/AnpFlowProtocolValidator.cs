/*
 * Adds a flow-only rule to the shared protocol checks: HSYNC is allowed only between two devices
 * that both report IsHsync.
 */
namespace Sinetplan.Domain.TypePlates.Validation.AnpFlowValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class AnpFlowProtocolValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "Protocol";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // If either device is unset or the protocol is not HSYNC, nothing is checked and the
            // result is Ok.
            if (typePlateParameters.SourceDevice != null && typePlateParameters.DestinationDevice != null &&
                typePlateParameters.Protocol == IpProtocol.HSYNC)
            {
                // One non-HSYNC end is enough to fail, for example an HSYNC source paired with a
                // non-HSYNC destination.
                if (!typePlateParameters.SourceDevice.IsHsync || !typePlateParameters.DestinationDevice.IsHsync)
                {
                    return
                        Result
                            .Fail(
                                Resources.Msg_AnpDomain_TypePlateManagerValidation_HsyncBetweenNotHsyncDevices);
                }
            }

            return Result.Ok();
        }
    }
}
