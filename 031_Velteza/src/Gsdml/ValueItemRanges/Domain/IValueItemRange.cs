using System.Collections.Generic;

namespace Velteza.Gsdml.ValueItemRanges.Domain
{
    /// <summary>
    /// A measuring range: its values (units, limits) per unit key.
    /// </summary>
    public interface IValueItemRange
    {
        string RangeId { get; }

        IDictionary<int, IValueItemRangeValue> RangeValues { get; }
    }

    /// <summary>
    /// Values of a range in one unit.
    /// </summary>
    public interface IValueItemRangeValue
    {
        string UnitName { get; }

        double MinValue { get; }

        double ZeroUnitsValue { get; }

        double MaxValue { get; }

        int MinUnits { get; }

        int MaxUnits { get; }

        double MinLimitValue { get; }

        double MaxLimitValue { get; }
    }
}
