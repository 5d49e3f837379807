/*
 * Checks a flow's source interface: it must be picked once a source device is chosen, and it must
 * differ from the destination interface.
 */
namespace Sinetplan.Domain.TypePlates.Validation.AnpFlowValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class AnpFlowSourceInterfaceValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "SourceInterface";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // This check comes first, so a chosen source device without an interface fails even
            // while the destination side is still empty.
            if (typePlateParameters.SourceDevice != null && typePlateParameters.SourceInterface == null)
            {
                return Result.Fail(Resources.Msg_AnpDomain_TypePlateManagerValidation_SourceInterfaceNull);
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
                return Result.Fail(Resources.Msg_AnpDomain_TypePlateManagerValidation_InvalidSourceInterface);
            }

            return Result.Ok();
        }
    }
}
