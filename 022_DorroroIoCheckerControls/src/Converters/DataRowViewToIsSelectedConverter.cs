using Dorroro.IoCheckerControls.ViewModels.Parameters;
using System;
using System.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dorroro.IoCheckerControls.Converters
{
    /// <summary>
    /// Converter is needed to bind the selection of a <see cref="DataRowView"/> item
    /// of a <see cref="DataTable"/> to the visibility of the names of the <see cref="DataView"/>
    /// columns.
    /// Converts the <see cref="DataRowView"/> item into a
    /// <see cref="ParameterViewModel"/> and return the result of <see cref="ParameterViewModel.IsSelected"/>
    /// Is used for select of:
    /// - <see cref="ParameterViewModel"/>
    /// </summary>
    public class DataRowViewToIsSelectedConverter : IValueConverter
    {
        /// <summary>
        /// Returns the IsSelected flag of the ParameterViewModel held in the bound cell; any other
        /// cell content, an empty cell or an unusable binding yields false.
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var cellValue = GetCellValue(value);

            if (cellValue != null)
            {
                if (cellValue is ParameterViewModel parameterViewModel)
                {
                    return parameterViewModel.IsSelected;
                }
            }

            return false;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private object? GetCellValue(object? model)
        {
            // Only a DataGridCell whose data context is a DataRowView carries a table value;
            // anything else gives null and the converter returns false.
            if (model is not DataGridCell cell)
            {
                return null;
            }

            if (cell.DataContext is not DataRowView row)
            {
                return null;
            }

            // The column's position in the grid's column collection is used as the row index, so an
            // extra grid column with no table counterpart would otherwise index past the table.
            var columnIndex = ParameterChannelDataGridViewModel.GetColumnIndex(cell, cell.Column);
            if (columnIndex < 0 || columnIndex >= row.Row.Table.Columns.Count)
            {
                return null;
            }

            var value = row.Row[columnIndex];
            return value;
        }
    }
}
