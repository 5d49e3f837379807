/*
 * Merges one or two utilization levels from a WPF multi-binding into a single display level. The
 * inputs are OR-ed together, Error takes precedence over Warning, and every other combination
 * becomes Normal. An input that fails HasSetValue counts as None, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using Dorroro.Utilities;
using Sinetplan.Domain;
using Velteza.Common.Extensions;

namespace Dorroro.TopologyControl.Converters
{
    public class UtilizationConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enumVal1 = values[0].HasSetValue() ? (UtilizationLevel)values[0] : UtilizationLevel.None;
            var enumVal2 = UtilizationLevel.None;
            // The second binding is optional, so a single-value binding is judged by its first
            // value alone.
            if (values.Length > 1)
            {
                enumVal2 = values[1].HasSetValue() ? (UtilizationLevel)values[1] : UtilizationLevel.None;
            }
            // OR-ing lets either input raise the result, for example Warning from one input and
            // Error from the other end as Error.
            var enumVal = enumVal1 | enumVal2;
            var retVal = UtilizationLevel.Normal;
            if (enumVal.HasFlag(UtilizationLevel.Error))
            {
                retVal = UtilizationLevel.Error;
            }
            else if (enumVal.HasFlag(UtilizationLevel.Warning))
            {
                retVal = UtilizationLevel.Warning;
            }

            return retVal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
