using Velteza.Common.Base;

namespace ModulesInterop.ParameterValueValidation.Domain
{
    /// <summary>
    /// Checks a value typed in for a module parameter against the parameter's data type.
    /// </summary>
    public interface IParameterValueValidator
    {
        Result ValidateParameterValue(ParameterValueValidationData data);
    }
}
