using System.Collections.Generic;

namespace Velteza.Common.DesignPatterns.Validation.GenericRules
{
    /// <summary>
    /// Closes a chain of rules; checks nothing.
    /// </summary>
    public class EndValidationRule : IValidationRule
    {
        /// <inheritdoc />
        public IValidationRule RegisterNext(IValidationRule next)
        {
            return next;
        }

        /// <inheritdoc />
        public void Process(IDictionary<string, object> properties, string propertyName, IList<string> errors, bool validate)
        {
        }
    }
}
