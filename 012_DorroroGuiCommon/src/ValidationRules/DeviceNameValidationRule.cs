/*
 * Accepts a device name when the domain converter can turn it into a network device name, and
 * shows the converter's ValidationException message as the error. Null is checked as an empty
 * string, and other exception types propagate.
 */
using Dorroro.Domain.Utils;
using Dorroro.Exceptions;
using System.Globalization;
using System.Windows.Controls;
using Pg = Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class DeviceNameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, Pg.Resources.Tooltip_DorroroGuiCommon_ValidationRules_DeviceName_ValidMsg);

            string input = (value != null) ? value.ToString() : string.Empty;

            try
            {
                DeviceNameConverter.GetNetworkDeviceName(input);
            }
            catch (ValidationException exc)
            {
                result = new ValidationResult(false, exc.Message);
            }

            return result;
        }
    }
}
