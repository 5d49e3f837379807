namespace Sinetplan.Domain.TypePlates.Validation.Domain
{
    using System;
    using System.Linq;
    using Sinetplan.Domain.Properties;
    using Velteza.Common.Base;


    /// <summary>
    /// A link in a validation chain. Validate runs this link's rule, stops on the first failure,
    /// and otherwise passes on to NextValidator.
    /// </summary>
    public abstract class TypePlateValidatorBase : ITypePlateValidator
    {
        public abstract string PropertyName { get; }
        public ITypePlateValidator NextValidator { get; private set; }

        /// <summary>
        /// Links without a rule of their own run the type plate checks of IsUniqueAndValid.
        /// </summary>
        public virtual Result IsValid(TypePlateParameters typePlateParameters)
        {
            return IsUniqueAndValid(typePlateParameters);
        }

        /// <summary>
        /// Fails when TypePlates already holds a plate of the same name and version (case
        /// ignored). Without a list there is nothing to clash with.
        /// </summary>
        public virtual Result IsUniqueAndValid(TypePlateParameters typePlateParameters)
        {
            if (typePlateParameters.TypePlates != null && typePlateParameters.TypePlates.Any(tp =>
                    string.Equals(tp.Name, typePlateParameters.Name, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(tp.Version, typePlateParameters.Version, StringComparison.OrdinalIgnoreCase)))
            {
                return Result.Fail(Resources.Msg_AnpDomain_TypePlateManagerValidation_ExistingTypePlateName);
            }

            return Result.Ok();
        }

        public ITypePlateValidator RegisterNextValidator(ITypePlateValidator nextValidator)
        {
            NextValidator = nextValidator;

            return nextValidator;
        }

        public virtual Result Validate(TypePlateParameters typePlateParameters, string propertyName = "")
        {
            // An empty property name runs every link. A given name runs only links with that
            // PropertyName, although the chain is still walked to the end.
            if (String.IsNullOrEmpty(propertyName) || PropertyName == propertyName)
            {
                var result = IsValid(typePlateParameters);

                if (result.IsFailure)
                {
                    return result;
                }
            }

            // NextValidator is never null-checked, so every chain needs a final link that ends the
            // walk.
            return NextValidator.Validate(typePlateParameters, propertyName);
        }
    }
}
