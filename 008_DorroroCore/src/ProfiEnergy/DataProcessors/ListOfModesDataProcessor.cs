/*
 * Parses a ListEnergySavingModes response into a fresh PeModes collection, one PeMode per reported
 * mode id in the order received, and makes it the device's supported-mode list. Mode 255 is
 * appended when the device did not report it, and only a Ready status is processed.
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
    public class ListOfModesDataProcessor : IPeDataProcessor
    {
        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
            try
            {
                var modeResponse = new ListEnergySavingModes(data, 0, data.Length);
                if (!modeResponse.ServiceHeaderResponse.Status.IsReady)
                {
                    return;
                }

                ProfiEnergyData peData = device.ProfiEnergyData ??= new ProfiEnergyData();
                var modes = new PeModes();
                foreach (var pemId in modeResponse.ServiceDataResponse.SupportedPeModes)
                {
                    modes.Add(new PeMode(pemId.Value));
                }

                // PEM Mode 255 not included? Add it.
                if (!modes.Any(m => m.Value == 255))
                {
                    modes.Add(new PeMode(255));
                }

                // Replaces the whole list, so entries filled in earlier by GetMode or
                // InfoSleepMode processing are discarded; those updates need this list to exist
                // first.
                peData.SupportedModes = modes;
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                DorroroLogger.Error("ListOfModesDataProcessor - Exception happened");
            }
        }

        #endregion
    }
}
