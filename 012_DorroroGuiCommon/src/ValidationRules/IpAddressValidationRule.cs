/*
 * Accepts any text that IPAddress.TryParse reads as an address, which covers IPv6 forms as well as
 * dotted IPv4. Short IPv4 forms such as "10.1" also parse and therefore pass. Null and empty input
 * are invalid.
 */
using System.Globalization;
using System.Net;
using System.Windows.Controls;
using Pg = Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class IpAddressValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_IpAddress_Valid);

            string ipAddress = (value != null) ? value.ToString() : string.Empty;

            IPAddress ip;
            if (string.IsNullOrEmpty(ipAddress) || !IPAddress.TryParse(ipAddress, out ip))
            {
                result = new ValidationResult(false, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_IpAddress_Invalid);
            }

            return result;
        }
    }
}
