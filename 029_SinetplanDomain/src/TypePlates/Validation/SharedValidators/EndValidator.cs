/*
 * Closes a validator chain by accepting any input. Both validation entry points return success
 * without reading the parameters, and PropertyName is empty.
 */
using Velteza.Common.Base;
using Sinetplan.Domain.TypePlates.Validation.Domain;

namespace Sinetplan.Domain.TypePlates.Validation.SharedValidators
{
    public class EndValidator : TypePlateValidatorBase
    {
        public override string PropertyName => "";

        //End of chain
        public override Result Validate(TypePlateParameters typePlateParameters, string propertyName = "")
        {
            return Result.Ok();
        }

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            return Result.Ok();
        }
    }
}
