/*
 * Rejects the multicast transmission type outright.
 */
namespace Sinetplan.Domain.TypePlates.Validation.SharedValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class TransmissionTypeValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "TransmissionType";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // MULTICAST fails whatever the other values are. Every other transmission type passes
            // this link.
            if (typePlateParameters.TransmissionType == TransmissionType.MULTICAST)
            {
                return
                    Result
                        .Fail(
                            string.Format(Resources
                                .Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg08));
            }

            return Result.Ok();
        }
    }
}
