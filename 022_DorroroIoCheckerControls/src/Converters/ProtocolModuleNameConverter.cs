/*
 * Builds the display label for a protocol module from four bound values: slot index, module name,
 * order number and serial number. Convert unpacks the multi-binding values in that fixed order and
 * hands them to ConvertToModuleName, which can also be called directly. The binding is one-way,
 * since ConvertBack throws.
 */
using Dorroro.IoCheckerControls.Properties;
using Velteza.UI.Common.Extensions;

using System;
using System.Globalization;
using System.Windows.Data;

namespace Dorroro.IoCheckerControls.Converters
{
    /// <summary>
    /// Converter is needed to set the protocol module name, it reads the values and adds them to the module name
    /// including slot index, order number and serial number
    /// </summary>
    public class ProtocolModuleNameConverter : IMultiValueConverter
    {
        public object Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
        {
            // An index that is not an int, or that HasSetValue rejects, falls back to 0, while the
            // other three slots are cast straight to string.
            var moduleIndex = values[0].HasSetValue() && values[0] is int ? (int)values[0] : 0;
            var moduleName = values[1].HasSetValue() ? (string)values[1] : string.Empty;
            var orderNumber = values[2].HasSetValue() ? (string)values[2] : string.Empty;
            var serialNumber = values[3].HasSetValue() ? (string)values[3] : string.Empty;

            return ConvertToModuleName(moduleIndex, moduleName,orderNumber,serialNumber);
        }

        public object[] ConvertBack(object? value, Type[]? targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static string ConvertToModuleName(int moduleIndex, string moduleName, string orderNumber, string serialNumber)
        {
            string text = moduleIndex.ToString() + " - " + moduleName;
            // Embedded null characters are removed before the emptiness checks below, so a field
            // made only of '\0' counts as absent.
            string newOrderNumber = !string.IsNullOrEmpty(orderNumber) ? orderNumber.Replace("\0", string.Empty) : string.Empty;
            string newSerialNumber = !string.IsNullOrEmpty(serialNumber) ? serialNumber.Replace("\0", string.Empty) : string.Empty;
            // If both numbers are present, the long resource format is used; if exactly one is
            // present, the short format is used with that one. E.g. 3, "DI 16", "AB12\0\0", ""
            // passes "3 - DI 16" and "AB12" to the short format.
            if (!string.IsNullOrEmpty(newOrderNumber))
            {
                if (!string.IsNullOrEmpty(newSerialNumber))
                {
                    text = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolChannelViewModel_ModuleNameLong, text, newOrderNumber.Trim(), newSerialNumber.Trim());
                }
                else
                {
                    text = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolChannelViewModel_ModuleNameShort, text, newOrderNumber.Trim());
                }
            }
            else if (!string.IsNullOrEmpty(newSerialNumber))
            {
                text = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolChannelViewModel_ModuleNameShort, text, newSerialNumber.Trim());
            }

            return text;
        }
    }
}
