using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Velteza.Common.Localization;

namespace Velteza.Common.Extensions
{
    /// <summary>
    /// Helpers on values of any type.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when the value is neither null nor a binding's unset value.
        /// </summary>
        public static bool HasSetValue(this object value)
        {
            return value != null && value != DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// The description of an enum value (its <see cref="DescriptionAttribute"/>, also localized ones), else its name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return value.GetDescription(CultureInfo.CurrentUICulture, ", ");
        }

        /// <summary>
        /// The description of an enum value in <paramref name="culture"/>; for a combination of flags
        /// the descriptions of the set flags joined by <paramref name="separator"/>.
        /// </summary>
        public static string GetDescription(this Enum value, string separator)
        {
            return value.GetDescription(CultureInfo.CurrentUICulture, separator);
        }

        public static string GetDescription(this Enum value, CultureInfo culture, string separator)
        {
            if (value == null)
                return string.Empty;

            var type = value.GetType();
            if (Enum.IsDefined(type, value) || !type.IsDefined(typeof(FlagsAttribute), false))
                return DescribeField(type, value, culture);

            var number = Convert.ToUInt64(value, CultureInfo.InvariantCulture);
            var parts = new List<string>();
            foreach (Enum flag in Enum.GetValues(type))
            {
                var flagNumber = Convert.ToUInt64(flag, CultureInfo.InvariantCulture);
                if (flagNumber != 0 && (number & flagNumber) == flagNumber)
                    parts.Add(DescribeField(type, flag, culture));
            }

            return parts.Count > 0 ? string.Join(separator ?? ", ", parts) : value.ToString();
        }

        private static string DescribeField(Type type, Enum value, CultureInfo culture)
        {
            var field = type.GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                                  .OfType<DescriptionAttribute>()
                                  .FirstOrDefault();
            if (attribute == null)
                return value.ToString();

            var text = attribute is LocalizedDescriptionAttribute localized ? localized.GetDescription(culture) : attribute.Description;
            return string.IsNullOrEmpty(text) ? value.ToString() : text;
        }
    }
}
