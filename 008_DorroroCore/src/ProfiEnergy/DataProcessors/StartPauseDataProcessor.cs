/*
 * Handles a PROFIenergy Start_Pause response for a device and reports the outcome through Prism
 * events. Recognized error codes become error messages, and a successful reply that matches the
 * device's recorded mode transition becomes an info message.
 */
using System;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Events;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Prism.Events;

namespace Dorroro.Core.ProfiEnergy.DataProcessors;

internal class StartPauseDataProcessor : IPeDataProcessor
{
    private readonly IEventAggregator eventAggregator;

    public StartPauseDataProcessor(IEventAggregator eventAggregator)
    {
        this.eventAggregator = eventAggregator;
    }

    public void Process(byte[] data, IDevice device)
    {
        try
        {
            PcapDotNet.Packets.PnioCm.ProfiEnergy.StartPause response = new PcapDotNet.Packets.PnioCm.ProfiEnergy.StartPause(data, 0, data.Length);
            // Only four error codes are mapped to messages; any other error code in an error reply
            // publishes nothing.
            if (response.ServiceHeaderResponse.Status.IsReadWithError)
            {
                if (response.FailureServiceDataResponse.ErrorCode
                    .IsNoSuitableEnergySavingModeAvailable)
                {
                    eventAggregator.GetEvent<ProfiEnergyErrorEvent>().Publish(Properties.Resources.Msg_DorroroCore_ProfiEnergy_DataProcessor_StartPause_Error_1);
                }
                else if (response.FailureServiceDataResponse.ErrorCode.IsNoSwitchToEnergySavingModeBecauseOfStateOperate)
                {
                    eventAggregator.GetEvent<ProfiEnergyErrorEvent>().Publish(Properties.Resources.Msg_DorroroCore_ProfiEnergy_DataProcessor_StartPause_Error_2);
                }
                else if (response.FailureServiceDataResponse.ErrorCode.IsServiceOrFunctionTemporarilyNotAvailable)
                {
                    eventAggregator.GetEvent<ProfiEnergyErrorEvent>().Publish(Properties.Resources.Msg_DorroroCore_ProfiEnergy_DataProcessor_StartPause_Error_3);
                }
                else if (response.FailureServiceDataResponse.ErrorCode.IsTimeIsNotSupported)
                {
                    eventAggregator.GetEvent<ProfiEnergyErrorEvent>().Publish(Properties.Resources.Msg_DorroroCore_ProfiEnergy_DataProcessor_StartPause_Error_4);
                }
            }
            else if (response.ServiceHeaderResponse.Status.IsReady)
            {
                // Reached only for a ready status, since a status that is neither error nor ready
                // publishes nothing. The info event fires only when both the source and the
                // destination mode stored in the device's PEM status equal the mode ID in the
                // reply. For example, recorded modes 2 and 2 with a reply of 2 publish, while 2
                // and 4 publish nothing. If device.ProfiEnergyData is null, the resulting
                // exception goes to the catch below.
                if (device
                        .ProfiEnergyData.PemStatus.SourceMode.Value ==
                    response.ServiceDataResponse.PeModeId.Value)
                {
                    if (device
                            .ProfiEnergyData.PemStatus.DestinationMode.Value ==
                        response.ServiceDataResponse.PeModeId.Value)
                    {
                        eventAggregator.GetEvent<ProfiEnergyInfoEvent>().Publish(string.Format(
                            Properties.Resources.Msg_DorroroCore_ProfiEnergy_DataProcessor_StartPause_InfoMsg,
                            "test"));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions, including parse failures from a short or malformed array, are logged and
            // then rethrown, so callers still see them.
            DorroroLogger.LogException(ex);
            DorroroLogger.Error("StartPauseDataProcessor - Exception happened");
            throw;
        }
    }
}
