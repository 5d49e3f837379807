/*
 * Parses an InfoSleepMode response into a PeSleepMode carrying the wake-up method, wake-up data
 * and timing values, and puts it into the device's supported-mode list. An existing entry with the
 * same mode value is replaced at its position; otherwise the new mode is inserted near the end.
 * Only a Ready status is processed, and exceptions are logged and swallowed.
 */
using System;
using System.Linq;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.DataProcessors
{
    internal class InfoSleepModeDataProcessor : IPeDataProcessor
    {
        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
            try
            {
                var packet = new InfoSleepMode(data, 0, data.Length);
                if (!packet.ServiceHeaderResponse.Status.IsReady)
                {
                    return;
                }

                ProfiEnergyData piEnergyData = device.ProfiEnergyData ??= new ProfiEnergyData();

                var sleepModeInformation = packet.ServiceDataResponse;
                var peSleepMode = new PeSleepMode
                                  {
                                      RegularTimeToOperate = sleepModeInformation.RegularTimeToOperate,
                                      TimeMinPause = sleepModeInformation.TimeMinPause,
                                      WakeUpMethod = sleepModeInformation.WakeUpMethod,
                                      WakeUpData = sleepModeInformation.WakeUpData
                };

                var oldValue = piEnergyData.SupportedModes.FirstOrDefault(m => m.Value == peSleepMode.Value);

                // The default position is before the current last entry: with modes [1, 2, 255]
                // the sleep mode lands at index 2, giving [1, 2, sleep, 255]; an empty list gives
                // index 0.
                var index = piEnergyData.SupportedModes.Any()
                                ? piEnergyData.SupportedModes.Count - 1
                                : 0;

                // An existing entry is removed first and the new one is inserted at the same
                // index, so the list length and order stay unchanged.
                if (oldValue != null)
                {
                    index = piEnergyData.SupportedModes.IndexOf(oldValue);
                    piEnergyData.SupportedModes.RemoveAt(index);
                }

                piEnergyData.SupportedModes.Insert(index, (PeMode)peSleepMode);
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                DorroroLogger.Error("InfoSleepModeDataProcessor - Exception happened");
            }
        }

        #endregion
    }
}
