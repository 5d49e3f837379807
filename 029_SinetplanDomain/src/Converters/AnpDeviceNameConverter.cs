/*
 * Wraps the shared device name conversion in both directions so that a name the converter cannot
 * handle is passed through unchanged instead of raising. The two methods mirror each other and
 * share no state.
 */
namespace Sinetplan.Domain.Converters
{
    using Dorroro.Domain.Utils;
    using Dorroro.Exceptions;

    public static class AnpDeviceNameConverter
    {
        public static string GetOriginalDeviceName(string networkName)
        {
            string orignalName = networkName;
            if(string.IsNullOrEmpty(orignalName))
            {
                return orignalName;
            }

            try
            {
                orignalName = DeviceNameConverter.GetOriginalDeviceName(networkName);
            }
            catch(ValidationException)
            {
                // A name the converter rejects with ValidationException comes back as given; any
                // other exception still propagates.
                return orignalName;
            }

            return orignalName;
        }

        public static string GetNetworkDeviceName(string originalName)
        {
            string networkName = originalName;
            if (string.IsNullOrEmpty(networkName))
            {
                return networkName;
            }

            try
            {
                networkName = DeviceNameConverter.GetNetworkDeviceName(originalName);
            }
            catch(ValidationException)
            {
                return networkName;
            }

            return networkName;
        }
    }
}
