/*
 * Parses a PeIdentify response to decide whether and how the device supports ProfiEnergy. A Ready
 * response records the supported service request ids, sets version 1.0 when version queries are
 * not supported, and derives the entity class from pause and measurement support. A
 * read-with-error response reporting no supported energy-saving mode stores an error message and
 * flag instead. Exceptions are logged and swallowed.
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
    internal class PeIdentifyDataProcessor : IPeDataProcessor
    {
        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
            try
            {
                var peIdentify = new PeIdentify(data, 0, data.Length);
                // When the device already has data this is that same object and is changed in
                // place; a newly created one reaches the device only through the assignments
                // below.
                var peData = device.ProfiEnergyData ?? new ProfiEnergyData();

                if (!peIdentify.ServiceHeaderResponse.Status.IsReady)
                {
                    // check for response with multiple error codes
                    if (peIdentify.ServiceHeaderResponse.Status.IsReadWithError)
                        if (peIdentify.FailureServiceDataResponse.ErrorCode.IsNoPeEnergySavingModeSupported)
                        {
                            peData.ErrorMessage = Properties.Resources.Msg_DorroroCore_ProfiEnergy_SavingModeNotSupported;
                            peData.IsNoEnergySavingModeSupported = true;
                            device.ProfiEnergyData = peData;
                        }

                    return;
                }

                // A successful identify clears any earlier not-supported error on the object.
                peData.ErrorMessage = string.Empty;
                peData.IsNoEnergySavingModeSupported = false;

                peData.ServiceRequestIds.AddRange(peIdentify.ServiceDataResponse.SupportedRequestIds);

                if (!peIdentify.ServiceDataResponse.SupportedRequestIds.Any(srid => srid.IsQueryVersion))
                {
                    peData.Version = new PeVersion(1, 0);
                }

                // Class 3 needs both measurement queries and start pause, class 1 only start
                // pause, class 2 only measurement; with neither, the class is left unchanged.
                if (peIdentify.ServiceDataResponse.SupportedRequestIds.Any(srid => srid.IsQueryMeasurement) &&
                    peIdentify.ServiceDataResponse.SupportedRequestIds.Any(srid => srid.IsStartPause))
                {
                    peData.PeEntityClass = 3;
                }
                else if (peIdentify.ServiceDataResponse.SupportedRequestIds.Any(srid => srid.IsStartPause))
                {
                    peData.PeEntityClass = 1;
                }
                else if (peIdentify.ServiceDataResponse.SupportedRequestIds.Any(srid => srid.IsQueryMeasurement))
                {
                    peData.PeEntityClass = 2;
                }

                // A class of 0 leaves device.ProfiEnergyData unassigned here, so a newly created
                // object is dropped.
                if (peData.PeEntityClass != 0)
                {
                    device.ProfiEnergyData = peData;
                }
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                DorroroLogger.Error("PeIdentifyDataProcessor - Exception happened");
            }
        }

        #endregion
    }
}
