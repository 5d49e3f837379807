/*
 * Requires a strictly positive sustainable rate.
 */
namespace Sinetplan.Domain.TypePlates.Validation.SharedValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class SustainableRateValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "SustainableRate";

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // Zero and negative values fail. The smallest passing value is 1.
            if (typePlateParameters.SustainableRate <= 0)
            {
                return
                    Result.Fail(string.Format(
                        Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg07));
            }

            return Result.Ok();
        }
    }
}
