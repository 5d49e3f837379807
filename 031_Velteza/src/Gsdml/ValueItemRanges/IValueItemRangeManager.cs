using System.Collections.Generic;
using Velteza.Gsdml.ValueItemRanges.Domain;

namespace Velteza.Gsdml.ValueItemRanges
{
    /// <summary>
    /// Measuring ranges per GSDML value item: value item id -> assign content -> range.
    /// </summary>
    public interface IValueItemRangeManager
    {
        IDictionary<string, IDictionary<int, IValueItemRange>> RangeAssignments { get; }

        IParameterAssignments ParameterAssignments { get; }
    }
}
