using System.Collections.Generic;

namespace Velteza.Common.DesignPatterns.Validation
{
    /// <summary>
    /// A link of a chain of validation rules.
    /// </summary>
    public interface IValidationRule
    {
        /// <summary>
        /// Appends <paramref name="next"/> after this rule and returns it, so chains read a.RegisterNext(b).RegisterNext(c).
        /// </summary>
        IValidationRule RegisterNext(IValidationRule next);

        /// <summary>
        /// Runs the rules of the chain that check <paramref name="propertyName"/> against <paramref name="properties"/>
        /// and adds their messages to <paramref name="errors"/>; rules run only while <paramref name="validate"/> is set.
        /// </summary>
        void Process(IDictionary<string, object> properties, string propertyName, IList<string> errors, bool validate);
    }
}
