/*
 * Clones a settings subnet model and converts it back into the scanner's
 * ScannerIpRangeConfiguration, the reverse of the mapping from scanner ranges, copying each field
 * one to one.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using Velteza.Scanner.Domain.Configuration;

namespace Dorroro.Gui.Modules.Settings.Extensions
{
    internal static class SubnetConfigurationModelExtensions
    {
        /// <summary>
        /// The subnet editor uses this for copy and paste, so entries never share one instance.
        /// </summary>
        public static SubnetConfigurationModel CreateCopy(this SubnetConfigurationModel orig)
        {
            return new SubnetConfigurationModel() { IsActive = orig.IsActive, IpAddress = orig.IpAddress, SubnetMask = orig.SubnetMask, GateWay = orig.GateWay };
        }

        public static ScannerIpRangeConfiguration ConvertToScannerIpRangeConfiguration(this SubnetConfigurationModel orig)
        {
            return new ScannerIpRangeConfiguration() { IsActive = orig.IsActive, IpAddress = orig.IpAddress, SubnetMask = orig.SubnetMask, GatewayIpAddress = orig.GateWay };
        }
    }
}
