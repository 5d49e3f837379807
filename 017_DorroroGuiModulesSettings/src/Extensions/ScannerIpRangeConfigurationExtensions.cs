/*
 * Turns a scanner subnet range into the settings subnet model, copying the active flag, address
 * and mask, and moving GatewayIpAddress into GateWay.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using Velteza.Scanner.Domain.Configuration;

namespace Dorroro.Gui.Modules.Settings.Extensions
{
    internal static class ScannerIpRangeConfigurationExtensions
    {
        public static SubnetConfigurationModel ConvertToSubnetConfigurationModel(this ScannerIpRangeConfiguration orig)
        {
            return new SubnetConfigurationModel() { IsActive = orig.IsActive, IpAddress = orig.IpAddress, SubnetMask = orig.SubnetMask, GateWay = orig.GatewayIpAddress };
        }
    }
}
