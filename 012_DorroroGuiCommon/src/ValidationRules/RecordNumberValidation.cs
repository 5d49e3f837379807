/*
 * Accepts a record number from 0 to 65535, written in decimal or as hexadecimal with a "0x"
 * prefix. Null, empty, negative, too large or unparsable input gets the invalid message.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Pg = Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class RecordNumberValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_RecordNumber_Valid);
            bool parseSuccess = false;

            if (value != null)
            {
                // Lower-casing first makes the prefix case-insensitive, so "0X1F" and "0x1f" both
                // pass.
                var input = value.ToString().ToLower(CultureInfo.InvariantCulture);

                if (!string.IsNullOrEmpty(input))
                {
                    if (input.StartsWith("0x"))
                    {
                        input = input.Substring(2);

                        int num;
                        // For example, "0xFFFF" is 65535 and passes, while "0x10000" is 65536 and
                        // fails the range check.
                        if (!string.IsNullOrEmpty(input) && int.TryParse(input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out num) && num >= 0 && num <= 65535)
                        {
                            parseSuccess = true;
                        }
                    }
                    else
                    {
                        int num;
                        // Decimal text is parsed with the default integer style, so "-1" parses
                        // but then fails the range check.
                        if (!string.IsNullOrEmpty(input) && int.TryParse(input, out num) && num >= 0 && num <= 65535)
                        {
                            parseSuccess = true;
                        }
                    }

                }
            }

            if (!parseSuccess)
            {
                result = new ValidationResult(false, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_RecordNumber_Invalid);
            }

            return result;
        }
    }
}
