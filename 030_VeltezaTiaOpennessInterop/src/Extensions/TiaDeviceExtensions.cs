/*
 * Flattens a device's racks into their modules, and those modules into interfaces or names, so
 * callers can query hardware without walking the rack hierarchy; each query is lazy and keeps rack
 * then module order.
 */
using Velteza.Tia.Openness.Interop.Domain.HW;
using Velteza.Tia.Openness.Interop.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Velteza.Tia.Openness.Interop.Extensions
{
    public static class TiaDeviceExtensions
    {
        /// <summary>
        /// Takes the first CPU or HM module in rack order; if none exists, or that module's name is
        /// null, the device's own name is returned.
        /// </summary>
        public static string GetRealDeviceName(this TiaDevice device)
        {
            return device.Racks.SelectMany(rack => rack.Modules, (rack, module) => new { rack, module })
                         .Where(d => d.module.Classification == ModuleClassificationEnum.CPU || d.module.Classification == ModuleClassificationEnum.HM)
                         .Select(d => d.module.Name)
                         .FirstOrDefault() ?? device.Name;
        }

        public static IEnumerable<TiaInterface> Interfaces(this TiaDevice device)
        {
            return device.Racks.SelectMany(rack => rack.Modules, (rack, module) => new { rack, module }).SelectMany(d => d.module.Interfaces, (d, @interface) => @interface);
        }

        public static IEnumerable<TiaModule> ModulesWithoutInterface(this TiaDevice device)
        {
            // Keeps only modules whose Interfaces collection is empty.
            return device.Racks.SelectMany(rack => rack.Modules, (rack, module) => new { rack, module }).Where(d => !d.module.Interfaces.Any()).Select(d => d.module);
        }

        public static IEnumerable<TiaModule> Modules(this TiaDevice device)
        {
            return device.Racks.SelectMany(rack => rack.Modules, (rack, module) => module);
        }

        public static IEnumerable<string> GetModuleNames(this TiaDevice device)
        {
            return device.Racks.SelectMany(rack => rack.Modules, (rack, module) => module.Name);
        }
    }
}
