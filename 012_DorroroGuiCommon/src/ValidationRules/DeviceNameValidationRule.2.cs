/*
 * Validates a device name by passing the text to DeviceNameConverter.GetNetworkDeviceName and
 * discarding the converted name. A ValidationException thrown there makes the value invalid, with
 * the exception message as the error text. Null is checked as an empty string.
 */
using System.Globalization;
using System.Windows.Controls;
using Dorroro.Domain.Utils;
using Dorroro.Exceptions;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class DeviceNameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var result = new ValidationResult(true, Resources.Tooltip_DorroroGuiCommon_ValidationRules_DeviceName_ValidMsg);

            try
            {
                DeviceNameConverter.GetNetworkDeviceName(value == null ?
                    string.Empty :
                    value.ToString());
            }
            catch (ValidationException ex)
            {
                result = new ValidationResult(false, ex.Message);
            }

            return result;
        }
    }
}
