/*
 * Parses a GetMeasurementList response and appends the measurement ids the device reports to the
 * device's ProfiEnergy measurement data, creating that data object when the device has none.
 * Responses whose status is neither Ready nor DataIncomplete are dropped, and any exception is
 * logged and swallowed, so the caller always gets control back.
 */
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using System;
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.DataProcessors
{
    internal class GetMeasurementListDataProcessor : IPeDataProcessor
    {
        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
            try
            {
                DorroroLogger.Debug("GetMeasurementListDataProcessor");
                var packet = new GetMeasurementList(data, 0, data.Length);
                DorroroLogger.Debug("packet.ServiceHeaderResponse.Status: " + packet.ServiceHeaderResponse.Status.Value);

                // DataIncomplete is accepted too, so a partial id list is still stored rather than
                // discarded.
                if (!packet.ServiceHeaderResponse.Status.IsReady && !packet.ServiceHeaderResponse.Status.IsDataIncomplete)
                {
                    DorroroLogger.Debug("Returning from GetMeasurementListDataProcessor - Status not Ready or Incomplete");
                    return;
                }

                // When the device has no profile data yet, a new object is created and assigned
                // to the device so the ids are kept.
                var piEnergyData = device.ProfiEnergyData ??= new ProfiEnergyData();
                DorroroLogger.Debug("Data received: " + string.Join(" ", data));

                if (packet.ServiceDataResponse.MeasurementIdObjects == null || packet.ServiceDataResponse.MeasurementIdObjects.Count == 0)
                {
                    DorroroLogger.Debug("MeasurementIdObjects collection is empty!");
                }
                else
                {
                    DorroroLogger.Debug(string.Join(" ", packet.ServiceDataResponse.MeasurementIdObjects.Select(m => m.Id)));
                }

                // Appends to the ids already in the list without checking for repeats, so each
                // accepted response, including each part of a DataIncomplete sequence, extends the
                // same list.
                piEnergyData.Measurement.SupportedMeasurementIds.AddRange(packet.ServiceDataResponse.MeasurementIdObjects);
                DorroroLogger.Debug("Returning from GetMeasurementListDataProcessor");
            }
            catch (Exception ex)
            {
                // Failures can land here after ProfiEnergyData was already attached to the device,
                // so the device may keep an empty or partly filled object.
                DorroroLogger.LogException(ex);
                DorroroLogger.Error("GetMeasurementListDataProcessor - Exception happened");
            }
        }

        #endregion
    }
}
