using Dorroro.Domain;
using Velteza.Common.Base;
using Sinetplan.Domain.Properties;
using Sinetplan.Domain.TypePlates.Validation.Domain;


namespace Sinetplan.Domain.TypePlates.Validation.TypePlateValidators
{
    /// <summary>
    /// Validates Version by first running the base uniqueness-and-validity check and, if that
    /// passes, rejecting versions longer than twenty characters.
    /// </summary>
    public class TypePlateVersionValidator : TypePlateValidatorBase
    {
        private const int MaxVersionLength = 20;

        public override string PropertyName => nameof(AnpTypePlate.Version);

        public override Result IsUniqueAndValid(TypePlateParameters typePlateParameters)
        {
            var validationResult = base.IsUniqueAndValid(typePlateParameters);

            // A base failure is returned as is, so its message takes priority over the length
            // message.
            if (validationResult.IsFailure) { return validationResult; }

            // Exactly 20 characters passes and 21 fails. Version must be non-null at this point,
            // or reading Length throws.
            if (typePlateParameters.Version.Length > MaxVersionLength)
            {
                return Result.Fail(string.Format(Resources.Msg_AnpDomain_TypePlateManagerValidation_ErrorMsg07));
            }

            return Result.Ok();
        }
    }
}
