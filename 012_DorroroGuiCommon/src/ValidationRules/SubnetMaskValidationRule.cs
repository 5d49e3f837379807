using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Pg = Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class SubnetMaskValidationRule : ValidationRule
    {
        /// <summary>
        /// Each listed value is an octet whose one bits all come first, so it can be the octet
        /// where the mask ends. "0+" also allows zero written as "00" or "000".
        /// </summary>
        private static readonly string LeadingOnes = "(255|254|252|248|240|224|192|128|0+)";

        private static readonly string AllOnes = "(255\\.)";

        private static readonly Regex SubnetMaskRegex = new Regex("^((" + AllOnes + "{3}" + LeadingOnes + ")|(" +
                                                                  AllOnes + "{2}" + LeadingOnes + "\\.0+)|(" +
                                                                  AllOnes + LeadingOnes + "(\\.0+){2})|(" +
                                                                  LeadingOnes + "(\\.0+){3}))$");

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_SubnetMask_Valid);

            string subnetMask = (value != null) ? value.ToString() : string.Empty;

            if (string.IsNullOrEmpty(subnetMask) || !SubnetMaskRegex.IsMatch(subnetMask))
            {
                result = new ValidationResult(false, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_SubnetMask_Invalid);
            }

            return result;
        }
    }
}
