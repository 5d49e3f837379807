/*
 * Parses a PemStatus response and copies the source and destination mode ids, current times, and
 * energy and power values into the device's PEM status, creating the status object when none
 * exists. Only a Ready status is processed, and exceptions are logged and swallowed.
 */
using System;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain;

namespace Dorroro.Core.ProfiEnergy.DataProcessors
{
    internal class PemStatusDataProcessor : IPeDataProcessor
    {
        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
            try
            {
                var packet = new PemStatus(data, 0, data.Length);
                if (!packet.ServiceHeaderResponse.Status.IsReady)
                {
                    return;
                }

                // Reads through device.ProfiEnergyData before any null check, so a device without
                // ProfiEnergy data throws here and the catch logs it.
                var pemStatus = device.ProfiEnergyData.PemStatus ?? new DevicePemStatus();
                var responseData = packet.ServiceDataResponse;
                PeModeId sourceMode = responseData.PeModeIdSource;
                PeModeId destinationMode = responseData.PeModeIdDestination;

                // Both modes become plain PeMode objects built from the id values, replacing any
                // PeSleepMode objects set by sleep-mode handling.
                pemStatus.SourceMode = new PeMode(sourceMode.Value);
                pemStatus.DestinationMode = new PeMode(destinationMode.Value);
                pemStatus.CurrentTimeToOperate = responseData.CurrentTimeToOperate;
                pemStatus.CurrentTimeToDestination = responseData.CurrentTimeToDestination;
                pemStatus.EnergyConsumptionToOperate = responseData.EnergyConsumptionToOperate;
                pemStatus.EnergyConsumptionToDestination = responseData.EnergyConsumptionToDestination;
                pemStatus.ModePowerConsumption = responseData.ModePowerConsumption;

                // Storing back matters only for a newly created status; an existing one has
                // already been updated in place.
                if (device.ProfiEnergyData != null)
                {
                    device.ProfiEnergyData.PemStatus = pemStatus;
                }
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                DorroroLogger.Error("PemStatusDataProcessor - Exception happened");
            }
        }

        #endregion
    }
}
