/*
 * Builds an IP range view model from a scanner ScanByIpRangeConfiguration, copying the active flag
 * and both range ends; the caller supplies the language manager the view model needs.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using Velteza.Common.Interfaces;
using Velteza.Scanner.Domain.Configuration;

namespace Dorroro.Gui.Modules.Settings.Extensions
{
    internal static class ScanByIpRangeConfigurationExtensions
    {
        public static IpRangeConfigurationViewModel ConvertToIpRangeConfigurationModel(this ScanByIpRangeConfiguration orig, ILanguageManager languageManager)
        {
            return new IpRangeConfigurationViewModel(languageManager) { IsActive = orig.IsActive, StartIpAddress = orig.StartIpAddress, EndIpAddress = orig.EndIpAddress };
        }
    }
}
