/*
 * Combines two bound texts into one tooltip: both non-empty gives "first; second", one non-empty
 * gives that text alone, and neither gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velteza.Common.Extensions;

namespace ModulesInterop.ModuleTemplates.Converters
{
    /// <summary>
    /// This converter seeks to produce a tooltip the text of two textblocks.
    /// </summary>
    public class SymbolNameToolTipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string becomes null through the as cast and counts as empty;
            // values needs at least two entries.
            var firstText = values[0].HasSetValue() ? values[0] as string : string.Empty;
            var secondText = values[1].HasSetValue() ? values[1] as string : string.Empty;

            string returnValue = null;

            if (!string.IsNullOrEmpty(firstText))
            {
                returnValue = firstText;
            }

            if (!string.IsNullOrEmpty(secondText))
            {
                returnValue = secondText;
            }

            // Checked last so it overrides both single-text assignments: "Motor" and "Pump" give
            // "Motor; Pump".
            if (!string.IsNullOrEmpty(firstText) && !string.IsNullOrEmpty(secondText))
            {
                returnValue = firstText + "; " + secondText;
            }

            return returnValue;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
