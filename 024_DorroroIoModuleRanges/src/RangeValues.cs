/*
 * Describes one physical range as a straight line from ZeroValue at 0 units to MaxValue at
 * MaxUnits. The constructor without limits derives MinLimitValue and MaxLimitValue by evaluating
 * that line at the 16-bit extremes and leaves IsLimited false. The constructor with limits takes
 * them as given and sets IsLimited. The explicit interface members expose ValueName and ZeroValue
 * under the interface's names.
 */
using Velteza.Gsdml.ValueItemRanges.Domain;

namespace Dorroro.IoModuleRanges
{
    /// <summary>
    /// A range element with values related to the physical definition of
    /// the measuring/output range.
    /// </summary>
    public class RangeValues : IValueItemRangeValue
    {
        #region Privates

        private double minLimitValue;

        /// <summary>
        /// The signed 16-bit integer extremes, used only to derive the default limit values.
        /// </summary>
        private const int MinLimitUnits = -32768;
        private const int MaxLimitUnits = 32767;

        #endregion

        #region Construction

        public RangeValues()
        {
        }

        public RangeValues(string valueName, double minValue, double zeroValue, double maxValue, int minUnits, int maxUnits, bool isDecimal)
        {
            ValueName = valueName;
            MinValue = minValue;
            ZeroValue = zeroValue;
            MaxValue = maxValue;
            MinUnits = minUnits;
            MaxUnits = maxUnits;
            // These calls must run after ZeroValue, MaxValue and MaxUnits are set, since GetValue
            // reads them. With ZeroValue 0, MaxValue 10 and MaxUnits 27648, the limits come out
            // near -11.852 and 11.851.
            MinLimitValue = GetValue(MinLimitUnits);
            MaxLimitValue = GetValue(MaxLimitUnits);
            IsDecimal = isDecimal;
        }

        public RangeValues(string valueName, double minValue, double zeroValue, double maxValue, int minUnits, int maxUnits, double minLimitValue, double maxLimitValue, bool isDecimal)
            : this()
        {
            this.ValueName = valueName;
            this.MinValue = minValue;
            this.ZeroValue = zeroValue;
            this.MaxValue = maxValue;
            this.MinUnits = minUnits;
            this.MaxUnits = maxUnits;
            // Only this constructor sets IsLimited, so only its sets clamp values in
            // Range.GetValue.
            this.IsLimited = true;
            this.MinLimitValue = minLimitValue;
            this.MaxLimitValue = maxLimitValue;
            this.IsDecimal = isDecimal;
        }


        #endregion

        #region Properties

        public string ValueName { get; set; }
        public double MinValue { get; set; }
        public double ZeroValue { get; set; }
        public double MaxValue { get; set; }
        public int MinUnits { get; set; }
        public int MaxUnits { get; set; }
        public double MinLimitValue
        {
            get
            {
                return this.minLimitValue;
            }
            set
            {
                this.minLimitValue = value;
            }
        }
        public double MaxLimitValue { get; set; }
        public bool IsLimited { get; set; }
        public bool IsDecimal { get; set; }

        string IValueItemRangeValue.UnitName => ValueName;

        double IValueItemRangeValue.ZeroUnitsValue => ZeroValue;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the value which is defined by the rangeTable.
        /// </summary>
        /// <param name="units">
        /// a value between 0..27648
        /// </param>
        /// <returns></returns>
        public double GetValue(double units)
        {
            // determine unit value of complete range
            double unitValue = GetUnitValue();

            // determine actual value
            double value = (units * unitValue) + ZeroValue;

            return value;
        }

        public double GetUnitValue()
        {
            // A MaxUnits of 0 makes this an infinity or NaN rather than an exception, since this
            // is double division.
            return (MaxValue - ZeroValue) / MaxUnits;
        }

        #endregion
    }

}
