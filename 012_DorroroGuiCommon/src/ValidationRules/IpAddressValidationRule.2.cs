/*
 * Accepts any text that IPAddress.TryParse can read and rejects null or empty input. TryParse also
 * accepts IPv6 text and shortened IPv4 forms such as "10.1", so those pass as well.
 */
using System.Globalization;
using System.Net;
using System.Windows.Controls;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class IpAddressValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(true, Resources.Tooltip_DorroroGuiCommon_ValidationRules_IpAddress_Valid);
           var input = value == null ? string.Empty : value.ToString();
            if (string.IsNullOrEmpty(input) ||
                !IPAddress.TryParse(input, out _))
            {
                result = new ValidationResult(false, Resources.Tooltip_DorroroGuiCommon_ValidationRules_IpAddress_Invalid);
            }

            return result;
        }
    }
}
