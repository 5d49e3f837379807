/*
 * Passes any value whose text length is at most MaxLength and fails null. The message uses
 * MaxLength + 1, the shortest length that fails: with MaxLength 8, nine characters fail and the
 * message shows 9.
 */
using System.Globalization;
using System.Windows.Controls;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class MaxLengthValidationRule : ValidationRule
    {
        public int MaxLength { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value != null &&
                value.ToString().Length <= MaxLength)
            {
                return new ValidationResult(true, null);
            }

            var message = string.Format(Resources.Tooltip_DorroroGuiCommon_ValidationRules_MaxLength_Invalid, MaxLength + 1);
            return new ValidationResult(false, message);
        }
    }
}
