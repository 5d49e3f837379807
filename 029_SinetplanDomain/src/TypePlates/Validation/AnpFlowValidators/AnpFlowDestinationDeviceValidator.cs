/*
 * Rejects a flow whose destination is the source device itself when that device has only one
 * interface. In that case both ends would need the same interface, which the interface validators
 * also reject.
 */
namespace Sinetplan.Domain.TypePlates.Validation.AnpFlowValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class AnpFlowDestinationDeviceValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "DestinationDevice";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // Until both devices are chosen there is nothing to compare, so the check passes.
            if (typePlateParameters.DestinationDevice == null || typePlateParameters.SourceDevice == null)
            {
                return Result.Ok();
            }

            // The == here compares device references. A device with two or more interfaces may
            // still send to itself.
            if (typePlateParameters.DestinationDevice.Interfaces.Count == 1 &&
                typePlateParameters.DestinationDevice == typePlateParameters.SourceDevice)
            {
                return Result.Fail(Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg12);
            }

            return Result.Ok();
        }
    }
}
