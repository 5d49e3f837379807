/*
 * Checks the Category field of type-plate parameters. It fails with a resource message only when
 * empty-string checking is enabled and the category is null or empty.
 */
using Velteza.Common.Base;
using Sinetplan.Domain.Properties;
using Sinetplan.Domain.TypePlates.Validation.Domain;

namespace Sinetplan.Domain.TypePlates.Validation.TypePlateValidators
{
    public class TypePlateCategoryValidator : TypePlateValidatorBase
    {
        public override string PropertyName => nameof(AnpTypePlate.Category);

        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // Whitespace-only categories pass. Disabling empty-string verification makes every
            // category valid here.
            if (typePlateParameters.IsEmptyStringsVerificationEnabled && string.IsNullOrEmpty(typePlateParameters.Category))
            {
                return Result.Fail(string.Format(Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg04));
            }

            return Result.Ok();
        }
    }
}
