/*
 * Checks that a string is shorter than Max. When it is not, the rule reports a message that names
 * the range in lower case together with Max.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Pg = Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class StringLengthValidation : ValidationRule
    {
        private double min;

        private double max;

        private string rangeName;
        public double Min { get => min; set => min = (double)value; }

        public double Max { get => max; set => max = (double)value; }

        public string RangeName { get => rangeName; set => rangeName = value; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_StringLength_Valid);

            var isValid = false;

            // This is a direct cast, so a non-string value throws InvalidCastException instead of
            // failing validation; null fails.
            var input = (string)value;

            // The limit is exclusive: with Max at 10, nine characters pass and ten fail.
            if (input != null && input.Length < Max)
            {
                isValid = true;
            }

            if (!isValid)
            {
                var validationMessage = string.Format(Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_StringLength_Invalid, RangeName.ToLower(CultureInfo.InvariantCulture), Max);
                result = new ValidationResult(false, validationMessage);
            }

            return result;
        }
    }
}
