/*
 * Requires the burst to be at least the maximum packet size.
 */
namespace Sinetplan.Domain.TypePlates.Validation.SharedValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class BurstValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "Burst";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // Equal values pass. For example, MaxPacketSize 1500 with Burst 1000 fails, and the
            // message names 1500 as the lower limit.
            if (typePlateParameters.Burst < typePlateParameters.MaxPacketSize)
            {
                return
                    Result.Fail(
                        string.Format(Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg06,
                            typePlateParameters.MaxPacketSize));
            }

            return Result.Ok();
        }
    }
}
