using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class SubnetMaskValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(true, Resources.Tooltip_DorroroGuiCommon_ValidationRules_SubnetMask_Valid);
            var input = value == null ? string.Empty : value.ToString();
            if (string.IsNullOrEmpty(input) ||
                !SubnetMaskRegex.IsMatch(input))
            {
                result = new ValidationResult(false, Resources.Tooltip_DorroroGuiCommon_ValidationRules_SubnetMask_Invalid);
            }

            return result;
        }

        /// <summary>
        /// Each listed value has its set bits packed to the left, like 240 = 11110000. "0+" also
        /// admits "00" or "000".
        /// </summary>
        private static readonly string LeadingOnes = "(255|254|252|248|240|224|192|128|0+)";
        private static readonly string AllOnes = "(255\\.)";

        private static readonly Regex SubnetMaskRegex = new Regex($"^(({AllOnes}{{3}}{LeadingOnes})" + 
                                                                  $"|({AllOnes}{{2}}{LeadingOnes}\\.0+)" + 
                                                                  $"|({AllOnes}{LeadingOnes}(\\.0+){{2}})" + 
                                                                  $"|({LeadingOnes}(\\.0+){{3}}))$");
    }
}
