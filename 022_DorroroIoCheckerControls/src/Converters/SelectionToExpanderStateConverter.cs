/*
 * Decides whether an expander is open from two bound booleans, a selection flag first and an
 * expanded flag second. The result is true when either flag is true, so a selection opens the
 * expander and one that is already open stays open.
 */
using Velteza.UI.Common.Extensions;

using System;
using System.Globalization;
using System.Windows.Data;

namespace Dorroro.IoCheckerControls.Converters
{
    /// <summary>
    /// Converter is needed to set the expander state
    /// It expands the expander if exist selected items
    /// </summary>
    public class SelectionToExpanderStateConverter : IMultiValueConverter
    {
        public object Convert(object?[]? values, Type targetType, object parameter, CultureInfo culture)
        {
            var state = true;
            var isSelected = values[0].HasSetValue() && (bool)values[0];
            var isExpanded = values[1].HasSetValue() && (bool)values[1];

            state = isSelected;
            // E.g. not selected but expanded gives true, and neither flag set gives false.
            if (!isSelected && isExpanded)
            {
                state = true;
            }

            return state;
        }

        public object[] ConvertBack(object? value, Type[]? targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
