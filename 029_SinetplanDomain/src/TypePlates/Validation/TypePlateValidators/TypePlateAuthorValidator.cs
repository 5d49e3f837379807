/*
 * Checks the Author field of type-plate parameters. It fails with a resource message only when
 * empty-string checking is enabled and the author is null or empty.
 */
using Velteza.Common.Base;
using Sinetplan.Domain.Properties;
using Sinetplan.Domain.TypePlates.Validation.Domain;

namespace Sinetplan.Domain.TypePlates.Validation.TypePlateValidators
{
    public class TypePlateAuthorValidator : TypePlateValidatorBase
    {
        public override string PropertyName => nameof(AnpTypePlate.Author);

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // A value of only spaces is neither null nor empty and passes. With the check
            // disabled, any author passes.
            if (typePlateParameters.IsEmptyStringsVerificationEnabled && string.IsNullOrEmpty(typePlateParameters.Author))
            {
                return Result.Fail(string.Format(Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg03));
            }

            return Result.Ok();
        }
    }
}
