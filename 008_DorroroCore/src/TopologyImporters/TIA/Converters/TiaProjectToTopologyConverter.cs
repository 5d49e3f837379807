/*
 * Top-level converter that turns a TiaProject into a Topology marked as Step 7. It hands devices
 * and connections to the matching converters in the shared CustomConverters set, passing along the
 * message and cancel callbacks. All devices are converted and added before any connection is
 * converted.
 */
using System;
using System.Linq;
using Dorroro.Domain;
using Velteza.Common.ConverterPattern;
using Velteza.Common.ConverterPattern.Extensions;
using Velteza.Tia.Openness.Interop.Domain;
using Velteza.Tia.Openness.Interop.Domain.HW;
using Velteza.Tia.Openness.Interop.Domain.Network;

namespace Dorroro.Core.TopologyImporters.TIA.Converters
{
    internal class TiaProjectToTopologyConverter : CustomConverter<TiaProject, Topology>
    {
        private readonly CustomConverters converters;
        /// <summary>
        /// Holds the project from the most recent Convert call and is overwritten on each call.
        /// </summary>
        private TiaProject tiaProject;

        public TiaProjectToTopologyConverter(CustomConverters converters)
        {
            this.converters = converters;
        }

        public override Topology Convert(TiaProject inputTiaProject, Action<string> setMessage, Action cancelConversion)
        {
            tiaProject = inputTiaProject;
            var topology = new Topology()
            {
                ProjectName = tiaProject.Name,
                IsStep7 = true
            };
            // The device converter's output is cast to IDevice because AddDevices is given IDevice
            // values.
            var devices = tiaProject.Devices.Convert<TiaDevice, Device>(converters, setMessage, cancelConversion)
                .Cast<IDevice>().ToList();
            topology.AddDevices(devices);
            // A connection the converter returns as null is left out, so the topology only gets
            // the connections that were produced.
            var connections = tiaProject.Connections.Convert<TiaConnection, Connection>(converters, setMessage, cancelConversion)
                .Where(connection => connection != null);
            topology.Connections.AddRange(connections);
            return topology;
        }
    }
}
