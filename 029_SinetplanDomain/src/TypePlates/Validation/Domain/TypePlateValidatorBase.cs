namespace Sinetplan.Domain.TypePlates.Validation.Domain
{
    using System;
    using Velteza.Common.Base;


    /// <summary>
    /// A link in a validation chain. Validate runs this link's rule, stops on the first failure,
    /// and otherwise passes on to NextValidator.
    /// </summary>
    public abstract class TypePlateValidatorBase : ITypePlateValidator
    {
        public abstract string PropertyName { get; }
        public ITypePlateValidator NextValidator { get; private set; }

        public abstract Result IsValid(TypePlateParameters typePlateParameters);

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
