using System;
using System.IO;
using System.Linq;
using Dorroro.Common.ExportManager;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.UnifiedExportManager;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using Xunit;

namespace Dorroro.Tests.Export
{
    /// <summary>
    /// The PROFIenergy exports of the unified export manager, of devices whose PROFIenergy data the
    /// reading states' data processors filled from the devices' answers.
    /// </summary>
    public class ProfiEnergyExportTests
    {
        /// <summary>
        /// A PE answer in record 0x80A0: block header, service request id, reference, status, data
        /// structure id, then the service data.
        /// </summary>
        private static byte[] Answer(byte serviceRequestId, byte structureId, params byte[] data)
        {
            var length = data.Length + 6;
            return new byte[] { 0x08, 0x01, (byte)(length >> 8), (byte)length, 0x01, 0x00, serviceRequestId, 0x2A, 0x01, structureId }
                .Concat(data).ToArray();
        }

        private static Device PeDevice(string name, float voltage)
        {
            var device = new Device { NameOfStation = name, DeviceType = "ET 200SP" };
            device.ProfiEnergyData.IsProfiEnergySupported = true;
            // PE_Identify: Start/End_Pause, Query_Modes and Query_Measurement (class 3, version 1.0).
            new PeIdentifyDataProcessor().Process(Answer(0x05, 0xFF, 4, 0x01, 0x02, 0x03, 0x10), device);
            new ListOfModesDataProcessor().Process(Answer(0x03, 0x01, 1, 0x01), device);
            // Get_Measurement_Values: the voltage L1-N (id 1).
            var value = BitConverter.GetBytes(voltage);
            Array.Reverse(value);
            new GetMeasurementValuesDataProcessor().Process(Answer(0x10, 0x02, new byte[] { 1, 0, 0, 11, 1, 0, 1, 1, 0 }.Concat(value).ToArray()), device);
            return device;
        }

        [Fact]
        public void ProfiEnergyDevicesAndValuesToCsv()
        {
            var directory = Path.Combine(Path.GetTempPath(), "dorroro-pe-export-" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            try
            {
                var topology = new Topology();
                topology.DeviceCollection.Add(PeDevice("io-2", 231f));
                topology.DeviceCollection.Add(new Device { NameOfStation = "switch-1" });
                topology.DeviceCollection.Add(PeDevice("io-1", 230.5f));
                var manager = new UnifiedExportManager(null);
                var devices = new ExportSettings { Topology = topology, Path = Path.Combine(directory, "pe-devices.csv") };
                var values = new ExportSettings
                {
                    Topology = topology,
                    Path = Path.Combine(directory, "pe-values.csv"),
                    Args = topology.DeviceCollection[0].ProfiEnergyData.Measurement.MeasurementValues.Cast<PeMeasurementValue>().ToList()
                };

                Assert.True(manager.ExportProfiEnergyDevicesToCsv(devices).IsSuccess);
                Assert.True(manager.ExportProfiEnergyValuesToCsv(values).IsSuccess);

                // A device's first row holds its number and data, its modes fill the rows below.
                var separator = devices.Culture.TextInfo.ListSeparator;
                var rows = File.ReadAllLines(devices.Path).Skip(2).Select(l => l.Split(new[] { separator }, StringSplitOptions.None)).ToList();
                Assert.Equal(new[] { "1 io-2 1.0", "2 io-1 1.0" }, rows.Where(r => r[1].Length > 0).Select(r => r[0] + " " + r[1] + " " + r[13]));
                Assert.Equal(new[] { "Energy Saving 1", "Ready To Operate" }, rows.Take(2).Select(r => r[8]));

                // One column a device, ordered by name; one row a measured value.
                var valueRows = File.ReadAllLines(values.Path);
                Assert.Contains(string.Join(separator, "Device name", string.Empty, "io-1", "io-2", string.Empty), valueRows);
                Assert.Contains(valueRows, r => r.EndsWith(string.Join(separator, "V", 230.5f.ToString(), 231f.ToString(), string.Empty)));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
