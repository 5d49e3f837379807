using System;
using System.Collections.Generic;

namespace Velteza.Gsdml.ValueItemRanges.Domain
{
    /// <summary>
    /// Maps raw units to physical values through the entry that SelectedRange picks from
    /// RangeValues.
    /// </summary>
    public class ValueItemRange : IValueItemRange
    {
        // A value may pass the nominal range by this much before it counts as out of range, and
        // must change by this much before it is logged again.
        private const double Hysteresis = 0.05;

        public ValueItemRange()
            : this("not supported")
        {
        }

        public ValueItemRange(string rangeId)
        {
            RangeID = rangeId;
            RangeValues = new Dictionary<int, IValueItemRangeValue>();
        }

        public string RangeID { get; set; }

        public IDictionary<int, IValueItemRangeValue> RangeValues { get; set; }

        public int SelectedRange { get; set; }

        public string ValueName => Selected?.UnitName ?? string.Empty;

        public bool IsDecimal => Selected?.IsDecimal ?? false;

        public bool IsOutOfRange { get; private set; }

        public bool IsLogNeeded { get; private set; }

        public double OldLogValue { get; set; }

        private IValueItemRangeValue Selected
        {
            get
            {
                IValueItemRangeValue value;
                // When no entry exists for SelectedRange, every member falls back to 0, false or
                // empty text.
                return RangeValues.TryGetValue(SelectedRange, out value) ? value : null;
            }
        }

        /// <summary>
        /// Physical value of raw units; rounded unless decimal, clamped to the limits when limited.
        /// </summary>
        public double GetValue(double units)
        {
            var selected = Selected;
            if (selected == null)
            {
                return 0;
            }

            // Linear scale. With MaxValue 100, ZeroUnitsValue 0 and MaxUnits 1000, one unit is
            // 0.1, so 250 units give 25.
            var value = (units * GetUnitValue(selected)) + selected.ZeroUnitsValue;
            // Judged before rounding and clamping, so the later clamp cannot hide an out-of-range
            // value.
            IsOutOfRange = value > selected.MaxValue + Hysteresis || value < selected.MinValue - Hysteresis;
            if (!selected.IsDecimal)
            {
                value = Math.Round(value);
            }

            if (selected.IsLimited)
            {
                value = Math.Max(Math.Min(value, selected.MaxLimitValue), selected.MinLimitValue);
            }

            // Compared with the rounded, clamped value. OldLogValue is never updated here, so the
            // caller must set it after logging.
            IsLogNeeded = Math.Abs(value - OldLogValue) >= Hysteresis;
            return value;
        }

        /// <summary>
        /// Raw units of a physical value, within MinUnits..MaxUnits.
        /// </summary>
        public int GetUnits(double value)
        {
            var selected = Selected;
            if (selected == null)
            {
                return 0;
            }

            // Convert.ToInt32 rounds halves to even. With the scale above, 25 gives 250 units
            // before the MinUnits..MaxUnits clamp.
            return Math.Max(Math.Min(Convert.ToInt32((value - selected.ZeroUnitsValue) / GetUnitValue(selected)), selected.MaxUnits), selected.MinUnits);
        }

        /// <summary>
        /// Outputs are bounded by the nominal range, inputs by the limit values.
        /// </summary>
        public double GetMinValue(bool isOutput)
        {
            var selected = Selected;
            return selected == null ? 0 : isOutput ? selected.MinValue : selected.MinLimitValue;
        }

        public double GetMaxValue(bool isOutput)
        {
            var selected = Selected;
            return selected == null ? 0 : isOutput ? selected.MaxValue : selected.MaxLimitValue;
        }

        private static double GetUnitValue(IValueItemRangeValue selected)
        {
            // The value of one unit is the span from ZeroUnitsValue to MaxValue divided by
            // MaxUnits.
            return (selected.MaxValue - selected.ZeroUnitsValue) / selected.MaxUnits;
        }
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

        public bool IsDecimal { get; set; }

        public bool IsLimited { get; set; }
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
