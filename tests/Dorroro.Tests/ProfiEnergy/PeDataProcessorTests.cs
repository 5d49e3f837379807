using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.Events;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;
using Prism.Events;
using Xunit;

namespace Dorroro.Tests.ProfiEnergy
{
    /// <summary>
    /// The PROFIenergy answers a device gives in record 0x80A0, taken into the device's data by the
    /// processors the reading states and the pause command use.
    /// </summary>
    public class PeDataProcessorTests
    {
        /// <summary>
        /// A PE answer: block 0x0801 (length, version 1.0), service request id, reference, status,
        /// data structure id, then the service data.
        /// </summary>
        private static byte[] Answer(byte serviceRequestId, byte status, byte structureId, params byte[] data)
        {
            var length = data.Length + 6;
            return new byte[] { 0x08, 0x01, (byte)(length >> 8), (byte)length, 0x01, 0x00, serviceRequestId, 0x2A, status, structureId }
                .Concat(data).ToArray();
        }

        private static byte[] Float(float value) => BitConverter.GetBytes(value).Reverse().ToArray();

        [Fact]
        public void IdentifyTakesTheServicesAndTheEntityClass()
        {
            var device = new Device();
            // PE_Identify of a device with Start/End Pause, modes, PEM status, identify, version
            // and measurements.
            new PeIdentifyDataProcessor().Process(Answer(0x05, 0x01, 0xFF, 7, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x10), device);

            var ids = device.ProfiEnergyData.ServiceRequestIds;
            Assert.Equal(7, ids.Count);
            Assert.True(ids.Single(i => i.Value == 0x10).IsQueryMeasurement);
            Assert.True(ids.Single(i => i.Value == 0x03).IsQueryModes);
            Assert.Equal(3, device.ProfiEnergyData.PeEntityClass);
            Assert.Null(device.ProfiEnergyData.Version);

            // Without Query_Version the device speaks version 1.0; Start_Pause alone is class 1.
            var oldDevice = new Device();
            new PeIdentifyDataProcessor().Process(Answer(0x05, 0x01, 0xFF, 3, 0x01, 0x02, 0x05), oldDevice);
            Assert.Equal("1.0", oldDevice.ProfiEnergyData.Version.ToString());
            Assert.Equal(1, oldDevice.ProfiEnergyData.PeEntityClass);
        }

        [Fact]
        public void IdentifyRefusedForNoSavingModeMarksTheDevice()
        {
            var device = new Device();
            new PeIdentifyDataProcessor().Process(Answer(0x05, 0x02, 0xFF, 0x55), device);

            Assert.True(device.ProfiEnergyData.IsNoEnergySavingModeSupported);
            Assert.Empty(device.ProfiEnergyData.ServiceRequestIds);
        }

        [Fact]
        public void ModesAreListedThenReadInFull()
        {
            var device = new Device();
            new ListOfModesDataProcessor().Process(Answer(0x03, 0x01, 0x01, 2, 0x01, 0xFE), device);
            Assert.Equal(new byte[] { 1, 254, 255 }, device.ProfiEnergyData.SupportedModes.Select(m => m.Value));

            // Get_Mode of mode 1: attributes, five times in ms, three powers in kW/kWh.
            var getMode = Answer(0x03, 0x01, 0x02, new byte[] { 0x01, 0x01 }
                .Concat(new byte[] { 0, 0, 0x27, 0x10 })   // time min pause 10000
                .Concat(new byte[] { 0, 0, 0x03, 0xE8 })   // time to pause 1000
                .Concat(new byte[] { 0, 0, 0x07, 0xD0 })   // regular time to operate 2000
                .Concat(new byte[] { 0, 0, 0, 0 })
                .Concat(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF })
                .Concat(Float(0.5f)).Concat(Float(0.01f)).Concat(Float(0.02f)).ToArray());
            new GetModeDataProcessor().Process(getMode, device);

            var mode = Assert.IsType<PeEnergySavingMode>(device.ProfiEnergyData.SupportedModes[0]);
            Assert.Equal(1, mode.Value);
            Assert.Equal(10000u, mode.TimeMinPause);
            Assert.Equal(1000u, mode.TimeToPause);
            Assert.Equal(2000u, mode.RegularTimeToOperate);
            Assert.Equal(uint.MaxValue, mode.TimeMaxLengthOfStay);
            Assert.Equal(0.5f, mode.ModePowerConsumption);
        }

        [Fact]
        public void SleepModeInformationGoesBeforeReadyToOperate()
        {
            var device = new Device();
            device.ProfiEnergyData.SupportedModes.Add(new PeMode(1));
            device.ProfiEnergyData.SupportedModes.Add(new PeMode(255));

            // Info_Sleep_Mode_WOL: time min pause, regular time to operate, wake on LAN, the MAC.
            new InfoSleepModeDataProcessor().Process(Answer(0x20, 0x01, 0x01,
                0, 0, 0x75, 0x30, 0, 0, 0x4E, 0x20, 0x01, 0x00, 0x00, 0x1B, 0x1B, 0x01, 0x02, 0x03), device);

            var sleep = Assert.IsType<PeSleepMode>(device.ProfiEnergyData.SupportedModes[1]);
            Assert.Equal(EWakeUpMethod.WakeOnLan, sleep.WakeUpMethod);
            Assert.Equal(30000u, sleep.TimeMinPause);
            Assert.Equal(20000u, sleep.RegularTimeToOperate);
            Assert.Equal(new byte[] { 0x00, 0x1B, 0x1B, 0x01, 0x02, 0x03 }, sleep.WakeUpData);
            Assert.Equal(255, device.ProfiEnergyData.SupportedModes[2].Value);
        }

        [Fact]
        public void MeasurementValuesAreStoredClassifiedAndUpdated()
        {
            var device = new Device();
            var processor = new GetMeasurementValuesDataProcessor();
            byte[] Value(ushort id, float value) =>
                new byte[] { 0, 11, 1, (byte)(id >> 8), (byte)id, 1, 0 }.Concat(Float(value)).ToArray();

            // Get_Measurement_Values: voltage L1-N (id 1) and current L1 (id 7).
            processor.Process(Answer(0x10, 0x01, 0x02, new byte[] { 2, 0 }.Concat(Value(1, 230.5f)).Concat(Value(7, 1.25f)).ToArray()), device);
            processor.Process(Answer(0x10, 0x01, 0x02, new byte[] { 1, 0 }.Concat(Value(1, 231f)).ToArray()), device);

            var values = device.ProfiEnergyData.Measurement.MeasurementValues.Cast<PeMeasurementValue>().ToList();
            Assert.Equal(2, values.Count);
            Assert.Equal(231f, values[0].Value);
            Assert.Equal(MeasurementUnitEnum.Volts, values[0].Units);
            Assert.Equal(MeasurementUnitEnum.Amperes, values[1].Units);
        }

        [Fact]
        public void RefusedStartPauseIsReportedAsAnError()
        {
            var eventAggregator = new EventAggregator();
            var errors = new List<string>();
            var infos = new List<string>();
            eventAggregator.GetEvent<ProfiEnergyErrorEvent>().Subscribe(errors.Add);
            eventAggregator.GetEvent<ProfiEnergyInfoEvent>().Subscribe(infos.Add);

            // Start_Pause refused: the pause time is not supported (0x59).
            new StartPauseDataProcessor(eventAggregator).Process(Answer(0x01, 0x02, 0xFF, 0x59), new Device());

            Assert.Single(errors);
            Assert.Empty(infos);
        }
    }
}
