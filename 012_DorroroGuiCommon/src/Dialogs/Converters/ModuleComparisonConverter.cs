/*
 * A WPF multi-value binding converter whose ConvertBack returns null instead of an array of source
 * values.
 */
using Dorroro.Domain;
using System;
using System.Windows.Data;

namespace Dorroro.Gui.Common.Dialogs.Converters
{
    public class ModuleComparisonConverter : IMultiValueConverter
    {
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
