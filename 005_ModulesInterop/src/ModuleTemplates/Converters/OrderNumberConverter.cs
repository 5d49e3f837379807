/*
 * Shortens an order-number text for a WPF binding. A value of several space-separated words
 * becomes an asterisk followed by every word after the first, run together. A single 18-character
 * value becomes an asterisk plus its last 14 characters. Anything else passes through unchanged,
 * including null, blank text or text containing a double null character, and ConvertBack returns
 * null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velteza.Common.Extensions;

namespace ModulesInterop.ModuleTemplates.Converters
{
    public class OrderNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value.HasSetValue() ? value as string : string.Empty;
            string result = text;

            if (!string.IsNullOrEmpty(text) && !string.IsNullOrWhiteSpace(text) && !text.Contains("\0\0"))
            {
                // For "AB 12 34" the result is "*1234".
                var split = text.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (split.Length > 1)
                {
                    result = "*";
                    for (int index = 1; index < split.Length; index++)
                    {
                        result += split[index];
                    }
                }
                else if (result.Length == 18)
                {
                    result = "*" + result.Substring(4);
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
