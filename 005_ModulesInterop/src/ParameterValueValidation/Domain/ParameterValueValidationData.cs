using Velteza.Gsdml.Domain;

namespace ModulesInterop.ParameterValueValidation.Domain
{
    /// <summary>
    /// A value to check and the data type of the parameter it is meant for.
    /// </summary>
    public class ParameterValueValidationData
    {
        public ModuleParameterDataType DataType { get; set; }

        public object Value { get; set; }
    }
}
