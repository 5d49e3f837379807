namespace Dorroro.Gui.Common.Dialogs.Converters
{
    using System;
    using System.Globalization;

    using Dorroro.Domain;

    using Velteza.Common.Extensions;

    using Binding = System.Windows.Data.Binding;

    /// <summary>
    /// Implements a converter to check whether the current module exists already in the border range.
    /// </summary>
    public partial class ModuleComparisonConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Implements a method that converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// Null.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion here runs toward the target only. ConvertBack returns null for every
            // input instead of recovering the bound source values.
            return null;
        }
    }
}
