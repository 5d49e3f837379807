/*
 * Accepts an empty value, or a string that matches the fixed pattern exactly and also parses as a
 * date in the current culture. Anything else gets the invalid-format message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Pg = Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class Im2DateValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult errorResults = new ValidationResult(false, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_InvalidDateFormat);

            // Null becomes an empty string, so an unset field counts as valid.
            string date = (value != null) ? value.ToString() : string.Empty;

            if (date == null || date.Equals(""))
                return new ValidationResult(true, "");

            DateTime dateTime;

            if(!DateTime.TryParseExact(date, "yyyy-mm-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                return errorResults;
            }

            // A value that matched the exact pattern is accepted only if this culture-dependent
            // parse also succeeds.
            if (DateTime.TryParse(date, out dateTime))
            {
                return new ValidationResult(true, "");
            }
            else
            {
                return errorResults;
            }
        }
    }
}
