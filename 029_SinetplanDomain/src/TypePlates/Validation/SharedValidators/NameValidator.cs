/*
 * Checks that a name is present and not too long. Callers can relax either rule through flags on
 * TypePlateParameters.
 */
namespace Sinetplan.Domain.TypePlates.Validation.SharedValidators
{
    using Properties;
    using Sinetplan.Domain.TypePlates.Validation.Domain;
    using Velteza.Common.Base;


    public class NameValidator : TypePlateValidatorBase
    {
        private const int MaxNameLength = 40;
        private const int MaxExtendedNameLength = 256;


        public override string PropertyName => "Name";


        public override Result IsValid(TypePlateParameters typePlateParameters)
        {
            // Null, empty or whitespace-only names fail only while
            // IsEmptyStringsVerificationEnabled is set. Otherwise they pass without any length
            // check.
            if (string.IsNullOrWhiteSpace(typePlateParameters.Name))
            {
                if (typePlateParameters.IsEmptyStringsVerificationEnabled)
                {
                    return Result.Fail(Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg01);
                }
            }
            else
            {
                // The limit is 40 characters, or 256 with AllowLongName. A 41-character name
                // therefore fails unless long names are allowed. Length counts every character,
                // including surrounding spaces.
                var tooLong = typePlateParameters.AllowLongName
                    ? MaxExtendedNameLength
                    : MaxNameLength;

                if (typePlateParameters.Name.Length > tooLong)
                {
                    return Result.Fail(
                        string.Format(Resources.Msg_AnpDomain_TypePlateManagerValidation_NameTooLong, tooLong));
                }
            }

            return Result.Ok();
        }
    }
}
