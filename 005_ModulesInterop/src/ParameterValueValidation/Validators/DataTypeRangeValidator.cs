using System;
using System.Collections.Generic;
using System.Globalization;
using ModulesInterop.ParameterValueValidation.Domain;
using Velteza.Common.Base;
using Velteza.Gsdml.Domain;

namespace ModulesInterop.ParameterValueValidation.Validators
{
    /// <summary>
    /// A value passes when it reads as a number of the parameter's data type and lies within that
    /// type's range (Unsigned8: 0..255, Integer16: -32768..32767, Bit: 0..1, ...), the same for the
    /// types of record parameters (OctetStringUnsigned8, ...). Data types without a numeric range
    /// (strings, ...) take any value.
    /// </summary>
    public class DataTypeRangeValidator : IParameterValueValidator
    {
        /// <summary>
        /// Decimal holds the whole long and ulong ranges exactly, which double cannot do for
        /// ulong.MaxValue.
        /// </summary>
        private static readonly Tuple<decimal, decimal> BitRange = Tuple.Create(0m, 1m);
        private static readonly Tuple<decimal, decimal> Integer8Range = Tuple.Create((decimal)sbyte.MinValue, (decimal)sbyte.MaxValue);
        private static readonly Tuple<decimal, decimal> Integer16Range = Tuple.Create((decimal)short.MinValue, (decimal)short.MaxValue);
        private static readonly Tuple<decimal, decimal> Integer32Range = Tuple.Create((decimal)int.MinValue, (decimal)int.MaxValue);
        private static readonly Tuple<decimal, decimal> Integer64Range = Tuple.Create((decimal)long.MinValue, (decimal)long.MaxValue);
        private static readonly Tuple<decimal, decimal> Unsigned8Range = Tuple.Create(0m, (decimal)byte.MaxValue);
        private static readonly Tuple<decimal, decimal> Unsigned16Range = Tuple.Create(0m, (decimal)ushort.MaxValue);
        private static readonly Tuple<decimal, decimal> Unsigned32Range = Tuple.Create(0m, (decimal)uint.MaxValue);
        private static readonly Tuple<decimal, decimal> Unsigned64Range = Tuple.Create(0m, (decimal)ulong.MaxValue);

        /// <summary>
        /// A type missing here and not a float type is not checked at all.
        /// </summary>
        private static readonly Dictionary<ModuleParameterDataType, Tuple<decimal, decimal>> IntegerRanges =
            new Dictionary<ModuleParameterDataType, Tuple<decimal, decimal>>
            {
                { ModuleParameterDataType.Bit, BitRange },
                { ModuleParameterDataType.Boolean, BitRange },
                { ModuleParameterDataType.OctetStringBit, BitRange },
                { ModuleParameterDataType.BitArea, Unsigned32Range },
                // A bit area of a record is written into one byte.
                { ModuleParameterDataType.OctetStringUinteger, Unsigned8Range },
                { ModuleParameterDataType.Integer8, Integer8Range },
                { ModuleParameterDataType.OctetStringInteger8, Integer8Range },
                { ModuleParameterDataType.Integer16, Integer16Range },
                { ModuleParameterDataType.OctetStringInteger16, Integer16Range },
                { ModuleParameterDataType.Integer32, Integer32Range },
                { ModuleParameterDataType.OctetStringInteger32, Integer32Range },
                { ModuleParameterDataType.Integer64, Integer64Range },
                { ModuleParameterDataType.OctetStringInteger64, Integer64Range },
                { ModuleParameterDataType.Unsigned8, Unsigned8Range },
                { ModuleParameterDataType.OctetStringUnsigned8, Unsigned8Range },
                { ModuleParameterDataType.Unsigned16, Unsigned16Range },
                { ModuleParameterDataType.OctetStringUnsigned16, Unsigned16Range },
                { ModuleParameterDataType.Unsigned32, Unsigned32Range },
                { ModuleParameterDataType.OctetStringUnsigned32, Unsigned32Range },
                { ModuleParameterDataType.Unsigned64, Unsigned64Range },
                { ModuleParameterDataType.OctetStringUnsigned64, Unsigned64Range },
            };

        public Result ValidateParameterValue(ParameterValueValidationData data)
        {
            // Formatted and parsed with the same culture, so 1.5 round-trips under any culture. A
            // null value fails every numeric type and passes the others.
            var text = Convert.ToString(data.Value, CultureInfo.CurrentCulture)?.Trim();
            Tuple<decimal, decimal> range;

            if (IntegerRanges.TryGetValue(data.DataType, out range))
            {
                decimal number;
                // NumberStyles.Integer allows surrounding blanks and a leading sign but no decimal
                // point or thousands separator, so "1.0" and "1,000" are invalid rather than
                // outside.
                if (!decimal.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out number))
                {
                    return Result.Fail(Properties.Resources.Msg_ModuleInterop_ValidationRules_NumberValue_ValueIsInvalid);
                }

                // Both bounds are inclusive: 255 passes Unsigned8 and 256 is outside.
                return number < range.Item1 || number > range.Item2
                    ? Result.Fail(Properties.Resources.Msg_ModuleInterop_ValidationRules_NumberValue_ValueIsOutside)
                    : Result.Ok();
            }

            if (data.DataType == ModuleParameterDataType.Float32 || data.DataType == ModuleParameterDataType.OctetStringFloat32
                || data.DataType == ModuleParameterDataType.Float64)
            {
                double number;
                // NaN is rejected here because every comparison with NaN is false and it would
                // pass the range check. NumberStyles.Float accepts exponents, such as 1e5.
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number) || double.IsNaN(number))
                {
                    return Result.Fail(Properties.Resources.Msg_ModuleInterop_ValidationRules_NumberValue_ValueIsInvalid);
                }

                // 1e39 is outside for Float32 but passes Float64; infinity exceeds both limits.
                var limit = data.DataType == ModuleParameterDataType.Float64 ? double.MaxValue : float.MaxValue;
                return Math.Abs(number) > limit
                    ? Result.Fail(Properties.Resources.Msg_ModuleInterop_ValidationRules_NumberValue_ValueIsOutside)
                    : Result.Ok();
            }

            return Result.Ok();
        }
    }
}
