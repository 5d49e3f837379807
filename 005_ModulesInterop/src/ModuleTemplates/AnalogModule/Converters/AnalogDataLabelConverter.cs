/*
 * Multi-binding converter that turns an analog channel index from values[0] into label text, using
 * a module type number from values[1]. Missing or non-int values count as 0. It works one way
 * only, and ConvertBack returns null.
 */
using Velteza.Common.Extensions;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ModulesInterop.ModuleTemplates.AnalogModule.Converters
{
    public class AnalogDataLabelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int analogIndex = values[0].HasSetValue() && values[0] is int value ? value : 0;
            int textIdModuleType = values[1].HasSetValue() && values[1] is int moduleType ? moduleType : 0;

            // For every module type other than 769, 4099 and 4098 the label is one lower; e.g.
            // index 3 shows as "2", while for those three types it shows as "3".
            if (769 != textIdModuleType && 4099 != textIdModuleType && 4098 != textIdModuleType)
            {
                analogIndex--;
            }

            return analogIndex.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
