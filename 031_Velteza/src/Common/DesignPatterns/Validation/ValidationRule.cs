using System.Collections.Generic;
using Velteza.Common.Base;

namespace Velteza.Common.DesignPatterns.Validation
{
    /// <summary>
    /// A rule that checks one property of a property snapshot and passes on to the next rule.
    /// A failing rule with <see cref="StopIfError"/> ends the checks of that property.
    /// </summary>
    public abstract class ValidationRule : IValidationRule
    {
        private IValidationRule next;

        /// <summary>
        /// A rule for <paramref name="propertyName"/>.
        /// </summary>
        protected ValidationRule(string propertyName)
        {
            PropertyName = propertyName;
        }

        /// <summary>
        /// The property this rule checks.
        /// </summary>
        protected string PropertyName { get; }

        /// <summary>
        /// True when a failure of this rule skips the later rules of the same property.
        /// </summary>
        protected virtual bool StopIfError => false;

        /// <inheritdoc />
        public IValidationRule RegisterNext(IValidationRule nextRule)
        {
            next = nextRule;
            return nextRule;
        }

        /// <inheritdoc />
        public void Process(IDictionary<string, object> properties, string propertyName, IList<string> errors, bool validate)
        {
            if (validate && properties != null && AppliesTo(propertyName))
            {
                var result = Validate(properties);
                if (result.IsFailure)
                {
                    errors?.Add(result.ErrorMessage);
                    if (StopIfError)
                        validate = false;
                }
            }

            next?.Process(properties, propertyName, errors, validate);
        }

        /// <summary>
        /// True when this rule checks <paramref name="propertyName"/>.
        /// </summary>
        protected virtual bool AppliesTo(string propertyName)
        {
            return PropertyName != null && PropertyName == propertyName;
        }

        /// <summary>
        /// Checks the property in <paramref name="properties"/>.
        /// </summary>
        protected abstract Result Validate(IDictionary<string, object> properties);
    }
}
