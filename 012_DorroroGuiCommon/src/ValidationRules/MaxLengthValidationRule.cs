/*
 * Passes any non-null value whose text is at most MaxLength characters long; null always fails.
 */
using System.Globalization;
using System.Windows.Controls;
using Dorroro.Gui.Common.Properties;
using Pg = Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class MaxLengthValidationRule : ValidationRule
    {
        /// <summary>
        /// Defaults to 0, which lets only empty text pass.
        /// </summary>
        public int MaxLength { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value != null && value.ToString().Length <= MaxLength)
            {
                return new ValidationResult(true, null);
            }

            // The message receives MaxLength + 1, the shortest failing length, so it shows 33 when
            // MaxLength is 32.
            var validationMessage = string.Format(Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_MaxLength_Invalid, MaxLength + 1);

            return new ValidationResult(false, validationMessage);
        }
    }
}
