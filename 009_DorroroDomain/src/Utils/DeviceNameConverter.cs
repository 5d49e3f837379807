/*
 * Converts device names between their original and network forms through one shared
 * NameOfStationConverter. That converter is built with settings that supply this application's
 * localized "too long" messages. The variants differ in how they treat empty input and conversion
 * failures: they return empty, pass the input through, or throw.
 */
using Dorroro.Domain.Properties;
using Dorroro.Exceptions;
using Velteza.Scanner.Domain.Utils;

namespace Dorroro.Domain.Utils
{
    public class DeviceNameConverter
    {
        /// <summary>
        /// Created once in the static constructor and shared by all callers.
        /// </summary>
        private static NameOfStationConverter deviceNameConverter;
        static DeviceNameConverter()
        {
            deviceNameConverter = new NameOfStationConverter(new DorroroNameOfStationConverterSettings());
        }

        /// <summary>
        /// Calls ToString on the argument, so null throws NullReferenceException. A string argument
        /// binds to the string overload below instead, which goes through
        /// ProcessOriginalNameOfStation.
        /// </summary>
        public static string GetOriginalDeviceName(object networkDeviceName)
        {
            return deviceNameConverter.GetOriginalNameOfStation(networkDeviceName.ToString());
        }

        /// <summary>
        /// Null or empty input returns string.Empty, never null.
        /// </summary>
        public static string GetOriginalDeviceName(string networkDeviceName)
        {
            string originalDeviceName = string.Empty;
            if (!string.IsNullOrEmpty(networkDeviceName))
            {
                originalDeviceName = deviceNameConverter.ProcessOriginalNameOfStation(networkDeviceName);
            }

            return originalDeviceName;
        }

        /// <summary>
        /// Null or empty input comes back unchanged.
        /// </summary>
        public static string GetOriginalDeviceNameWithoutValidation(string networkDeviceName)
        {
            return string.IsNullOrEmpty(networkDeviceName) ? networkDeviceName : deviceNameConverter.GetOriginalNameOfStation(networkDeviceName);
        }

        public static string GetNetworkDeviceName(string originalDeviceName)
        {
            // A failed conversion carries the converter's message, such as the resource texts from
            // the settings class below.
            Velteza.Common.Base.Result<string> result = deviceNameConverter.GetNetworkNameOfStation(originalDeviceName);

            if (result.IsFailure)
            {
                throw new ValidationException(result.ErrorMessage);
            }

            return result.Value;
        }

        /// <summary>
        /// Returns the input unchanged when the conversion fails, instead of throwing.
        /// </summary>
        public static string GetNetworkDeviceNameWithoutValidation(string originalDeviceName)
        {
            Velteza.Common.Base.Result<string> result = deviceNameConverter.GetNetworkNameOfStation(originalDeviceName);

            if (result.IsFailure)
            {
                return originalDeviceName;
            }

            return result.Value;
        }
    }
    /// <summary>
    /// Supplies the converter's error texts from this assembly's resources, one for an overlong
    /// label and one for an overlong whole name.
    /// </summary>
    public class DorroroNameOfStationConverterSettings : INameOfStationConverterSettings
    {
        public string GetNameOfStationLabelTooLongMessage()
        {
            return Dorroro.Domain.Properties.Resources.Msg_DorroroDomain_Utils_DeviceNameConverter_LengthOfOneLabel;
        }

        public string GetNameOfStationTooLongMessage()
        {
            return Dorroro.Domain.Properties.Resources.Msg_DorroroDomain_Utils_DeviceNameConverter_LengthOfDeviceName;
        }
    }
}
