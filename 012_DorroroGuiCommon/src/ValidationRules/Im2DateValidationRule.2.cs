/*
 * Checks that text is an existing calendar date written as yyyyMMdd, with or without hyphens
 * between the parts; null or empty input passes. The regex screens the layout and the day range
 * for each month. DateTime.TryParseExact on the hyphen-free text then rejects dates that do not
 * exist. Either failure throws a ValidationException, which the catch turns into an invalid result
 * carrying its message.
 */
using Dorroro.Domain.Utils;
using Dorroro.Exceptions;
using Dorroro.Gui.Common.Properties;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class Im2DateValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(true, Resources.Tooltip_DorroroGuiCommon_ValidationRules_DeviceName_ValidMsg);

            try
            {
               string input = value == null ? string.Empty : value.ToString();
               // The allowed day depends on the month: 1 to 31 for 31-day months, 1 to 30 for
               // April, June, September and November, and 1 to 28, or 29 in a leap year, for
               // February. For example, "2021-04-31" fails.
               Regex regex = new Regex(@"^\d{4}[\-]?((((0[13578])|(1[02]))[\-]?(([0-2][0-9])|(3[01])))|(((0[469])|(11))[\-]?(([0-2][0-9])|(30)))|(02[\-]?[0-2][0-9]))$");
                DateTime parsed;
                // Example: "2023-02-29" matches the regex, which allows February days up to 29 in
                // any year. TryParseExact then fails because 2023 is not a leap year.
                if (!string.IsNullOrEmpty(input) && 
                  (!regex.IsMatch(input) ||
                   !DateTime.TryParseExact(input.Replace("-", string.Empty), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)))
                {
                    throw new ValidationException(Resources.Tooltip_DorroroGuiCommon_ValidationRules_InvalidDateFormat);
                }
            }
            catch (ValidationException ex)
            {
                result = new ValidationResult(false, ex.Message);
            }

            return result;
        }
    }
}
