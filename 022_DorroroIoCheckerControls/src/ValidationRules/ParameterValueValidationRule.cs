/*
 * Validates a bound parameter value against the data type held by DataTypeWrapper. All instances
 * of the rule share one validator, which the factory creates once. A null value fails with a fixed
 * message. Any other value is passed to the validator with the data type, and a failed result is
 * returned with the validator's own error message.
 */
using ModulesInterop.ParameterValueValidation.Domain;
using System.Globalization;
using System.Windows.Controls;

namespace Dorroro.IoCheckerControls.ValidationRules
{
    public class ParameterValueValidationRule : ValidationRule
    {
        private static IParameterValueValidator validator = new ModulesInterop.ParameterValueValidation.Factories.ParameterValueValidatorFactory().Create();

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, "Is valid.");
            if (value != null)
            {
                // The data type is read from the wrapper on every call, so a changed binding
                // applies to the next validation.
                var validateResult = validator.ValidateParameterValue(new ParameterValueValidationData() { DataType = DataTypeWrapper.DataType, Value = value });
                if (validateResult.IsFailure)
                {
                    result = new ValidationResult(false, validateResult.ErrorMessage);
                }
            }
            else
            {
                result = new ValidationResult(false, "Invalid value.");
            }

            return result;
        }

        public DataTypeWrapper DataTypeWrapper { get; set; }
    }
}
