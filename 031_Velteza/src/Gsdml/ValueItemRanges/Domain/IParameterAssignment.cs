using System.Collections.Generic;
using System.Linq;
using Velteza.Gsdml.Domain.Interfaces;

namespace Velteza.Gsdml.ValueItemRanges.Domain
{
    /// <summary>
    /// The parameters (by text id) that choose the range of one data item, and its temperature unit parameters.
    /// </summary>
    public interface IParameterAssignment
    {
        IList<string> Channels { get; }

        IList<string> TemperatureUnits { get; }
    }

    /// <summary>
    /// The parameter assignments per data item.
    /// </summary>
    public interface IParameterAssignments
    {
        IDictionary<string, IParameterAssignment> Assignments { get; }
    }

    public static class ParameterAssignmentExtensions
    {
        /// <summary>
        /// True when the parameter's text id is one of the channel parameters.
        /// </summary>
        public static bool ContainsParameter(this IEnumerable<string> channels, IGsdmlModuleParameter parameter)
        {
            return parameter != null && channels.Contains(parameter.TextId);
        }
    }
}
