/*
 * Accepts only text made of a lowercase "0x" prefix followed by hex digits that int.TryParse can
 * read, e.g. "0x1A" or "0xff". "1A", "0X1A", "0x" alone, null and "0x100000000" (more than 32
 * bits) are all invalid.
 */
using System.Globalization;
using System.Windows.Controls;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class HexNumberValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(true, Resources.Tooltip_DorroroGuiCommon_ValidationRules_HexNumber_Valid);
            var valid = false;
            if (value != null)
            {
                var input = value.ToString();
                if (!string.IsNullOrEmpty(input) &&
                    input.StartsWith("0x"))
                {
                    // The prefix is removed because NumberStyles.HexNumber does not accept a "0x"
                    // prefix.
                    input = input.Substring(2);
                    if (!string.IsNullOrEmpty(input) &&
                        int.TryParse(input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
                    {
                        valid = true;
                    }
                }
            }

            if (!valid)
            {
                result = new ValidationResult(false, Resources.Tooltip_DorroroGuiCommon_ValidationRules_HexNumber_Invalid);
            }

            return result;
        }
    }
}
