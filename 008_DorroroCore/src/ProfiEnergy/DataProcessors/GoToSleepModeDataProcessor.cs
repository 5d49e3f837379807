/*
 * Handles a GoSleepMode response: when its status is Ready and IsPeSleepModeWol holds for the
 * returned mode id, the device's PEM status records a PeSleepMode as both source and destination
 * mode.
 */
using System;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.DataProcessors
{
    internal class GoToSleepModeDataProcessor : IPeDataProcessor
    {
        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
            try
            {
                var sleepModeWrite = new GoSleepMode(data, 0, data.Length);
                if (!sleepModeWrite.ServiceHeaderResponse.Status.IsReady)
                {
                    return;
                }

                if (sleepModeWrite.ServiceDataResponse.PeModeId.IsPeSleepModeWol)
                {
                    // Requires the device to already have ProfiEnergyData with a PemStatus;
                    // otherwise the dereference throws and the catch logs it without changing the
                    // device.
                    device.ProfiEnergyData.PemStatus.SourceMode = new PeSleepMode();
                    device.ProfiEnergyData.PemStatus.DestinationMode = new PeSleepMode();
                }
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                DorroroLogger.Error("GoToSleepModeDataProcessor - Exception happened");
            }
        }

        #endregion
    }
}
