/*
 * Handles a PROFIenergy Query_Version response and records the reported PE version on the device's
 * energy data.
 */
using System;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.DataProcessors;

internal class VersionDataProcessor : IPeDataProcessor
{
    public void Process(byte[] data, IDevice device)
    {
        try
        {
            PcapDotNet.Packets.PnioCm.ProfiEnergy.QueryVersion response = new PcapDotNet.Packets.PnioCm.ProfiEnergy.QueryVersion(data, 0, data.Length);
            // When the device has no energy data yet, a new object is created and
            // attached to the device, so that result is kept.
            ProfiEnergyData profiEnergyData = device
                .ProfiEnergyData ??= new ProfiEnergyData();

            if (response.ServiceHeaderResponse.Status.IsReadWithError)
            {
                // A device that rejects the query with an invalid service request ID is recorded
                // as version 1.0; other error codes leave Version unchanged.
                if (response.FailureServiceDataResponse.ErrorCode.IsInvalidServiceRequestId)
                {
                    profiEnergyData!.Version = new PeVersion(versionMajor: 1, versionMinor: 0);
                }
            }
            else
            {
                profiEnergyData!.Version = new PeVersion(response.ServiceDataResponse!);
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so a malformed reply does not reach the
            // caller; energy data attached before the failure stays on the device.
            DorroroLogger.LogException(ex);
            DorroroLogger.Error("VersionDataProcessor - Exception happened");
        }
    }
}
