/*
 * Checks a flow's destination interface: it must be picked once a destination device is chosen,
 * and it must differ from the source interface.
 */
namespace Sinetplan.Domain.TypePlates.Validation.AnpFlowValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class AnpFlowDestinationInterfaceValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "DestinationInterface";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // This check runs first, so a chosen device without an interface fails even while the
            // source side is still empty.
            if (typePlateParameters.DestinationDevice != null && typePlateParameters.DestinationInterface == null)
            {
                return Result.Fail(Resources.Msg_AnpDomain_TypePlateManagerValidation_DestinationInterfaceNull);
            }

            // With either interface unset, the two ends cannot clash yet.
            if (typePlateParameters.DestinationInterface == null || typePlateParameters.SourceInterface == null)
            {
                return Result.Ok();
            }

            // The same interface object on both ends would make the flow start and end at one
            // interface.
            if (typePlateParameters.DestinationInterface == typePlateParameters.SourceInterface)
            {
                return Result.Fail(Resources.Msg_AnpDomain_TypePlateManagerValidation_InvalidDestinationInterface);
            }

            return Result.Ok();
        }
    }
}
