using System.Collections.Generic;

namespace Velteza.Gsdml.ValueItemRanges.Domain
{
    public class ValueItemRange : IValueItemRange
    {
        public ValueItemRange(string rangeId)
        {
            RangeId = rangeId;
            RangeValues = new Dictionary<int, IValueItemRangeValue>();
        }

        public string RangeId { get; }

        public IDictionary<int, IValueItemRangeValue> RangeValues { get; }
    }

    public class ValueItemRangeValue : IValueItemRangeValue
    {
        public string UnitName { get; set; }

        public double MinValue { get; set; }

        public double ZeroUnitsValue { get; set; }

        public double MaxValue { get; set; }

        public int MinUnits { get; set; }

        public int MaxUnits { get; set; }

        public double MinLimitValue { get; set; }

        public double MaxLimitValue { get; set; }
    }

    public class ParameterAssignment : IParameterAssignment
    {
        public IList<string> Channels { get; } = new List<string>();

        public IList<string> TemperatureUnits { get; } = new List<string>();
    }

    public class ParameterAssignments : IParameterAssignments
    {
        public IDictionary<string, IParameterAssignment> Assignments { get; } = new Dictionary<string, IParameterAssignment>();
    }
}
