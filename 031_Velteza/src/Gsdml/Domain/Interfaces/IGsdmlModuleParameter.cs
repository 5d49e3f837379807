using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A parameter of a parameter record.
    /// </summary>
    public interface IGsdmlModuleParameter
    {
        string Id { get; set; }

        string TextId { get; set; }

        string Description { get; set; }

        string Help { get; set; }

        ModuleParameterDataType DataType { get; set; }

        uint ByteOffset { get; set; }

        byte BitOffset { get; set; }

        int BitLength { get; set; }

        ushort Length { get; set; }

        /// <summary>
        /// Value and DefaultValue are untyped objects.
        /// </summary>
        object Value { get; set; }

        object DefaultValue { get; set; }

        bool Changeable { get; set; }

        bool Visible { get; set; }

        /// <summary>
        /// The bounds are doubles for every data type, so 64-bit integer limits above 2^53 are not
        /// held exactly.
        /// </summary>
        double LowerValueBound { get; set; }

        double UpperValueBound { get; set; }

        IDictionary<string, string> AllowedValues { get; set; }

        IDictionary<string, string> LimitedAllowedValues { get; set; }

        string ValueItemTarget { get; set; }

        string Group { get; set; }

        string ModuleGroup { get; set; }
    }
}
