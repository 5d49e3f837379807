/*
 * Extension method that filters a device sequence down to the devices that have an IO-controller
 * interface.
 */
namespace Velteza.Tia.Openness.Interop.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velteza.Tia.Openness.Interop.Domain.HW;

    public static class TiaProjectExtensions
    {
        public static IEnumerable<TiaDevice> Controllers(this IEnumerable<TiaDevice> tiaDevices)
        {
            var list = new List<TiaDevice>();
            // The list.Contains filter removes duplicates only because the lazy query runs inside
            // the foreach and sees devices already added. A device with two controller modules
            // therefore appears once, in first-seen order.
            var controllers =
                tiaDevices
                .SelectMany(device => device.Racks, (device, rack) => new { device, rack })
                .SelectMany(d => d.rack.Modules, (d, module) => new { d, module })
                .Where(d => d.module.Interfaces.Any(i => i.OperatingMode.HasFlag(Enums.InterfaceOperatingModeEnum.IoController)))
                .Where(d => list.Contains(d.d.device) == false)
                .Select(d => d.d.device);
            foreach (var controller in controllers)
            {
                list.Add(controller);
            }
            return list;
        }
    }
}
