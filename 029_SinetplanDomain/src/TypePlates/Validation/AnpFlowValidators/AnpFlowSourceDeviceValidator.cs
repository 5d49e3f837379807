/*
 * Rejects a flow whose source is also its destination when that device has only one interface,
 * since both ends would then need that single interface.
 */
namespace Sinetplan.Domain.TypePlates.Validation.AnpFlowValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class AnpFlowSourceDeviceValidator : TypePlateValidatorBase
    {
        public override string PropertyName { get { return "SourceDevice"; } }

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // Until both devices are chosen there is nothing to compare, so the check passes.
            if (typePlateParameters.DestinationDevice == null || typePlateParameters.SourceDevice == null)
            {
                return Result.Ok();
            }

            // The == here compares device references. A device with several interfaces may still
            // be both source and destination.
            if (typePlateParameters.SourceDevice.Interfaces.Count == 1 &&
                typePlateParameters.SourceDevice == typePlateParameters.DestinationDevice)
            {
                return Result.Fail(Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg13);
            }

            return Result.Ok();
        }
    }
}
