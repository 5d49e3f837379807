/*
 * Converts between the IP range view model and the scanner's ScanByIpRangeConfiguration, and
 * clones the view model, copying the active flag and both range ends field by field.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using Velteza.Scanner.Domain.Configuration;

namespace Dorroro.Gui.Modules.Settings.Extensions
{
    internal static class IpRangeConfigurationModelExtensions
    {
        /// <summary>
        /// The copy shares the original's language manager.
        /// </summary>
        public static IpRangeConfigurationViewModel CreateCopy(this IpRangeConfigurationViewModel orig)
        {
            return new IpRangeConfigurationViewModel(orig.LanguageManager) { IsActive = orig.IsActive, StartIpAddress = orig.StartIpAddress, EndIpAddress = orig.EndIpAddress };
        }

        public static ScanByIpRangeConfiguration ConvertToScannerIpRangeConfiguration(this IpRangeConfigurationViewModel orig)
        {
            return new ScanByIpRangeConfiguration() { IsActive = orig.IsActive, StartIpAddress = orig.StartIpAddress, EndIpAddress = orig.EndIpAddress };
        }
    }
}
