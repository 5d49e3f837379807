/*
 * Parses a GetMode response and replaces the matching entry in the device's supported-mode list
 * with a mode object filled from the response's timing, power and energy fields. The entry is
 * found by mode value, so the list must already hold that mode. Only a Ready status is processed,
 * and exceptions are logged and swallowed.
 */
using System;
using System.Linq;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Domain.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain;

namespace Dorroro.Core.ProfiEnergy.DataProcessors
{
    internal class GetModeDataProcessor : IPeDataProcessor
    {
        public void Process(byte[] data, IDevice device)
        {
            try
            {
                var packet = new GetMode(data, 0, data.Length);
                if (!packet.ServiceHeaderResponse.Status.IsReady)
                {
                    return;
                }

                // Without device data this falls back to a new object that is never assigned to
                // the device, so the update below does not reach the device in that case.
                var peData = device.ProfiEnergyData ?? new ProfiEnergyData();

                var response = packet.ServiceDataResponse;
                IPeEnergySavingMode mode = CreateInstance(response.PeModeId);

                mode.TimeToPause = response.TimeToPause;
                mode.TimeMinPause = response.TimeMinPause;
                mode.TimeMaxLengthOfStay = response.TimeMaxLengthOfStay;
                mode.TimeMinLengthOfStay = response.TimeMinLengthOfStay;
                mode.RegularTimeToOperate = response.RegularTimeToOperate;
                mode.ModeAttributes = response.PeModeAttributes;
                mode.ModePowerConsumption = response.ModePowerConsumption;
                mode.EnergyConsumptionToOperate = response.EnergyConsumptionToOperate;
                mode.EnergyConsumptionToPause = response.EnergyConsumptionToPause;

                PeMode oldMode = peData.SupportedModes.FirstOrDefault(m => m.Value == mode.Value);

                // When no mode with that value is listed, IndexOf gives -1 and RemoveAt throws,
                // ending in the catch below; otherwise the new object takes the old one's
                // position.
                var index = peData.SupportedModes.IndexOf(oldMode);
                peData.SupportedModes.RemoveAt(index);
                peData.SupportedModes.Insert(index, (PeMode)mode);
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                DorroroLogger.Error("GetModeDataProcessor - Exception happened");
            }
        }

        /// <summary>
        /// Builds a PeEnergySavingMode from the id's value, replaced by a PeSleepMode when
        /// IsPeSleepModeWol is set on the id.
        /// </summary>
        private static IPeEnergySavingMode CreateInstance(PeModeId peModeId)
        {
            IPeEnergySavingMode peMode = new PeEnergySavingMode(peModeId.Value);

            if (peModeId.IsPeSleepModeWol)
            {
                peMode = new PeSleepMode();
            }

            return peMode;
        }
    }
}
