using System.Collections.Generic;

namespace Velteza.Gsdml.ValueItemRanges.Domain
{
    /// <summary>
    /// A measuring range: its values (units, limits) per unit key. SelectedRange picks the entry that
    /// the value members read; the range scales raw units of a data item to its physical value.
    /// </summary>
    public interface IValueItemRange
    {
        string RangeID { get; }

        IDictionary<int, IValueItemRangeValue> RangeValues { get; }

        int SelectedRange { get; set; }

        string ValueName { get; }

        bool IsDecimal { get; }

        bool IsOutOfRange { get; }

        bool IsLogNeeded { get; }

        double OldLogValue { get; set; }

        double GetValue(double units);

        int GetUnits(double value);

        double GetMinValue(bool isOutput);

        double GetMaxValue(bool isOutput);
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

        bool IsDecimal { get; }

        bool IsLimited { get; }
    }
}
