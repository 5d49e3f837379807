/*
 * Describes a measuring or output range that can hold several RangeValues sets keyed by an integer
 * id, with SelectedRange choosing which set the read-only properties report. Each such property
 * looks up the selected set anew and falls back to 0, false or an empty string when no set has
 * that key. GetValue turns raw units into a physical value and, as side effects, sets IsOutOfRange
 * and IsLogNeeded. GetUnits does the reverse, clamped to MinUnits..MaxUnits. The AddRange
 * overloads write sets by key, replacing any set already stored under that key.
 */
using System;

using Dorroro.Utilities.SerializableCollections;

using System.Xml.Serialization;

namespace Dorroro.IoModuleRanges
{
    public class Range
    {
        #region Privates

        /// <summary>
        /// Holds the current rangevalues definition
        /// </summary>
        RangeValues range;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public Range()
        {
            // A range built this way has no sets, so every derived property returns its fallback;
            // RangeParser creates such a range for assignments whose RangeId is unknown.
            RangeID = "not supported";
            SelectedRange = 0;
            RangeValues = new SerializableDictionary<int, RangeValues>();
        }

        public Range(string rangeId)
        {
            RangeID = rangeId;
            SelectedRange = 0;
            RangeValues = new SerializableDictionary<int, RangeValues>();
        }

        #endregion

        #region Properties

        public string RangeID { get; set; }
        public SerializableDictionary<int, RangeValues> RangeValues { get; set; }

        public bool IsDecimal
        {
            get
            {
                // TryGetValue writes into the shared range field, and every getter below reuses
                // that field the same way, so it holds whichever set was looked up last.
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.IsDecimal;
                }
                else
                {
                    return false;
                }
            }
        }

        public string ValueName
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.ValueName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// For sets built without explicit limits, RangeValues derives these from the 16-bit unit
        /// extremes; GetValue applies them only when IsLimited is true.
        /// </summary>
        public double MinLimitValue
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.MinLimitValue;
                }
                else
                {
                    return 0;
                }
            }
        }

        public double MaxLimitValue
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.MaxLimitValue;
                }
                else
                {
                    return 0;
                }
            }
        }

        public double MinValue
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.MinValue;
                }
                else
                {
                    return 0;
                }
            }
        }

        public double ZeroValue
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.ZeroValue;
                }
                else
                {
                    return 0;
                }
            }
        }

        public double MaxValue
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.MaxValue;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int MinUnits
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.MinUnits;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// With no selected set this is 0, and MaxValue and ZeroValue are 0 too, so GetUnitValue
        /// computes 0/0, which is NaN for doubles rather than an exception.
        /// </summary>
        public int MaxUnits
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.MaxUnits;
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool IsLimited
        {
            get
            {
                if (RangeValues.TryGetValue(SelectedRange, out range))
                {
                    return range.IsLimited;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Set by each GetValue call; this class only reads OldLogValue, so the caller has to keep
        /// it current.
        /// </summary>
        public bool IsLogNeeded { get; set; }

        public double OldLogValue { get; set; }

        /// <summary>
        /// Key into RangeValues; it defaults to 0, which is the key the first AddRange overload
        /// writes.
        /// </summary>
        public int SelectedRange { get; set; }

        public bool IsOutOfRange { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Outputs are bounded by the nominal MaxValue, and inputs by MaxLimitValue, which can lie
        /// past the nominal end when derived from unit extremes.
        /// </summary>
        public double GetMaxValue(bool isOutput)
        {
            if (isOutput)
            {
                return MaxValue;
            }
            else
            {
                return MaxLimitValue;
            }
        }

        public double GetMinValue(bool isOutput)
        {
            if (isOutput)
            {
                return MinValue;
            }
            else
            {
                return MinLimitValue;
            }
        }

        /// <summary>
        /// Gets the value which is defined by the rangeTable.
        /// </summary>
        /// <param name="units">
        /// a value between 0..27648
        /// </param>
        /// <returns></returns>
        /// <remarks>
        /// if range is a limited range, the value gets limited
        /// with these limits
        /// </remarks>
        public double GetValue(double units)
        {
            // determine unit value of complete range
            double unitValue = GetUnitValue();

            // A value counts as out of range only if it passes the nominal bounds by more than
            // 0.05: with MinValue 0 and MaxValue 10, 10.04 is in range and 10.06 is not.
            double valueHysteresis = 0.05;
            double valueLogHyst = 0.05;

            // determine actual value
            double value = (units * unitValue) + ZeroValue;

            // determine if actual value is out of range
            IsOutOfRange = value > MaxValue + valueHysteresis ? true : value < MinValue - valueHysteresis;

            // round value if needed / wanted
            if (!IsDecimal)
            {
                // Rounding and limiting come after the out-of-range test, so IsOutOfRange reflects
                // the raw computed value even when the returned value is clamped back inside.
                value = Math.Round(value);
            }

            // limit if wanted
            if (IsLimited)
            {
                // Example: ZeroValue 0, MaxValue 10, MaxUnits 27648 and units 30000 give about
                // 10.85, so IsOutOfRange is true. With an explicit MaxLimitValue of 10, the
                // returned value is 10.
                value = Math.Min(value, MaxLimitValue);
                value = Math.Max(value, MinLimitValue);
            }

            // The comparison uses the final rounded and clamped value: with OldLogValue 5.0, a new
            // value of 5.1 sets IsLogNeeded and 5.03 does not.
            IsLogNeeded = Math.Abs(value - OldLogValue) >= valueLogHyst;

            return value;
        }

        /// <summary>
        /// Gets the unit regarding to the rangevalues
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetUnits(double value)
        {
            // determine unit value of complete range
            double unitValue = GetUnitValue();

            // Inverse of GetValue: with ZeroValue 0, MaxValue 10 and MaxUnits 27648, value 5 gives
            // 13824 units, and value 20 gives 55296, which is clamped to 27648. Convert.ToInt32
            // rounds halves to even and throws OverflowException on NaN, which is what a range
            // without a selected set produces.
            return Math.Max(Math.Min(Convert.ToInt32((value - ZeroValue) / unitValue), MaxUnits), MinUnits);
        }

        /// <summary>
        /// Gets the unit value of the complete Range
        /// </summary>
        /// <returns></returns>
        public double GetUnitValue()
        {
            // The slope runs from the zero point to the maximum, not from MinValue, so values
            // below ZeroValue map to negative units.
            return (MaxValue - ZeroValue) / MaxUnits;
        }

        /// <summary>
        /// Always writes key 0, the default SelectedRange, replacing any set already stored there.
        /// </summary>
        public void AddRange(string valueName, double minValue, double zeroValue, double maxValue, int minUnits, int maxUnits, bool isDecimal = true)
        {
            // Add the "Range" to the list
            RangeValues range = new RangeValues(valueName, minValue, zeroValue, maxValue, minUnits, maxUnits, isDecimal);
            this.RangeValues[0] = range;
        }

        /// <summary>
        /// The indexer replaces an existing set with the same id instead of throwing; sets made
        /// here get limits derived from unit extremes and IsLimited false.
        /// </summary>
        public void AddRange(int id, string valueName, double minValue, double zeroValue, double maxValue, int minUnits, int maxUnits, bool isDecimal = true)
        {
            // Add the "Range" to the list
            RangeValues range = new RangeValues(valueName, minValue, zeroValue, maxValue, minUnits, maxUnits, isDecimal);
            this.RangeValues[id] = range;
        }

        /// <summary>
        /// This is the only overload whose sets clamp in GetValue, because this RangeValues
        /// constructor sets IsLimited to true.
        /// </summary>
        public void AddRange(int id, string valueName, double minValue, double zeroValue, double maxValue, int minUnits, int maxUnits, double minLimitValue, double maxLimitValue, bool isDecimal = true)
        {
            // Add the "Range" to the list
            RangeValues range = new RangeValues(valueName, minValue, zeroValue, maxValue, minUnits, maxUnits,minLimitValue, maxLimitValue, isDecimal);
            this.RangeValues[id] = range;
        }
        #endregion
    }
}
