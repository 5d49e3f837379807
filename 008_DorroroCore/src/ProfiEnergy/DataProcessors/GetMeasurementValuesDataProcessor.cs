/*
 * Parses a GetMeasurementValues response and merges each reported value into the device's
 * measurement list, matched by measurement id. Existing entries are updated in place and unknown
 * ids get a new classified entry appended. The packet is ignored unless its status is Ready or
 * DataIncomplete, and exceptions are logged and swallowed.
 */
using System;
using System.Linq;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using Dorroro.Domain.ProfiEnergy.Extensions;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.DataProcessors
{
    internal class GetMeasurementValuesDataProcessor : IPeDataProcessor
    {
        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
            try
            {
                var packet = new GetMeasurementValues(data, 0, data.Length);
                if (!packet.ServiceHeaderResponse.Status.IsReady && !packet.ServiceHeaderResponse.Status.IsDataIncomplete)
                {
                    return;
                }

                // A device without profile data gets a new ProfiEnergyData, so the values are kept.
                ProfiEnergyData peData = device.ProfiEnergyData ??= new ProfiEnergyData();
                foreach (var measurementValue in packet.ServiceDataResponse.MeasurementValues)
                {
                    // Reuses the stored entry with the same id so its category survives; e.g. a
                    // value for id 34 overwrites the Value of an existing id-34 entry, while a
                    // first-seen id creates a new one.
                    PeMeasurementValue value =
                            (PeMeasurementValue)peData.Measurement.MeasurementValues.FirstOrDefault(m => m.Id == measurementValue.MeasurementId) ??
                            new PeMeasurementValue { Id = measurementValue.MeasurementId };

                    // Classification runs only while no category string is set, so it happens once
                    // per new entry.
                    if (string.IsNullOrEmpty(value.CategoryString))
                    {
                        value.Classify();
                    }

                    value.Value = measurementValue.Value;
                    // Reused entries are already in the list, so only newly created ones are
                    // appended.
                    if (!peData.Measurement.MeasurementValues.Contains(value))
                    {
                        peData.Measurement.MeasurementValues.Add(value);
                    }
                }
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                DorroroLogger.Error("GetMeasurementValuesDataProcessor - Exception happened");
            }
        }

        #endregion
    }
}
