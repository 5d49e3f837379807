/*
 * Accepts only a "0x"-prefixed hexadecimal number that fits in 32 bits. Everything else, including
 * null, gets the single invalid message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using System.Windows;
using Pg = Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class HexNumberValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_HexNumber_Valid);
            bool parseSuccess = false;

            if (value != null)
            {
                var input = value.ToString();

                // The prefix check is case-sensitive, so "0x1A" passes and "0X1A" fails. A bare
                // "0x" fails because nothing is left to parse.
                if (!string.IsNullOrEmpty(input) && input.StartsWith("0x"))
                {
                    input = input.Substring(2);

                    Int32 num;           
                    if (!string.IsNullOrEmpty(input) && Int32.TryParse(input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out num ))
                    {
                        parseSuccess = true;
                    }
                }
            }

            if (!parseSuccess)
            {
                result = new ValidationResult(false, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_HexNumber_Invalid);
            }
    
            return result;
        }
    }
}
