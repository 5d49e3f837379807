using System;
using System.Linq;
using System.Text;

namespace Dorroro.Scanner.Utilities.Extensions
{
    /// <summary>
    /// Turns a device name into a name of station that DCP accepts: lower case labels of letters,
    /// digits and hyphens, none starting or ending with a hyphen, at most 63 characters a label
    /// and 240 in all.
    /// </summary>
    public static class ScannerDeviceNameConverter
    {
        public static string GetNetworkDeviceName(string deviceName)
        {
            var labels = (deviceName ?? string.Empty).ToLowerInvariant().Split('.').Select(ConvertLabel).ToList();
            if (labels.Any(l => l.Length == 0 || l.Length > 63))
                throw new ArgumentException("Each label of a name of station must have 1 to 63 characters: " + deviceName, nameof(deviceName));

            var name = string.Join(".", labels);
            if (name.Length > 240)
                throw new ArgumentException("A name of station has at most 240 characters: " + deviceName, nameof(deviceName));

            return name;
        }

        private static string ConvertLabel(string label)
        {
            var result = new StringBuilder();
            foreach (var character in label)
            {
                result.Append((character >= 'a' && character <= 'z') || (character >= '0' && character <= '9') ? character : '-');
            }
            return result.ToString().Trim('-');
        }
    }
}
