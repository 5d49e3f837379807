/*
 * Accepts a record number from 0 to 65535, written in decimal or as hex after a "0x" prefix. The
 * text is lowercased first, so "0X" works too. Examples: "65535" and "0xFFFF" pass, while "65536",
 * "0x10000", "-1", "0x" and null fail.
 */
using System.Globalization;
using System.Windows.Controls;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class RecordNumberValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(true, Resources.Tooltip_DorroroGuiCommon_ValidationRules_RecordNumber_Valid);
            var valid = false;
            if (value != null)
            {
                var input = value.ToString().ToLower(CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(input))
                {
                    int hexVal;
                    if (input.StartsWith("0x"))
                    {
                        // Hex digits parse as a 32-bit two's-complement value, so "0xffffffff"
                        // becomes -1 and is rejected by the lower bound.
                        input = input.Substring(2);
                        if (!string.IsNullOrEmpty(input) &&
                            int.TryParse(input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hexVal) && 
                            hexVal >= 0 &&
                            hexVal <= 0xFFFF)
                        {
                            valid = true;
                        }
                    }
                    else if (!string.IsNullOrEmpty(input) && 
                        int.TryParse(input, out hexVal) && 
                        hexVal >= 0 && 
                        hexVal <= 0xFFFF)
                    {
                        valid = true;
                    }
                }
            }

            if (!valid)
            {
                result = new ValidationResult(false, Resources.Tooltip_DorroroGuiCommon_ValidationRules_RecordNumber_Invalid);
            }

            return result;
        }
    }
}
