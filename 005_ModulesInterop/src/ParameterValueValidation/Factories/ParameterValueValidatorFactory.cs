using ModulesInterop.ParameterValueValidation.Domain;
using ModulesInterop.ParameterValueValidation.Validators;

namespace ModulesInterop.ParameterValueValidation.Factories
{
    public class ParameterValueValidatorFactory
    {
        /// <summary>
        /// Each call returns a new validator; it keeps only static tables.
        /// </summary>
        public IParameterValueValidator Create()
        {
            return new DataTypeRangeValidator();
        }
    }
}
