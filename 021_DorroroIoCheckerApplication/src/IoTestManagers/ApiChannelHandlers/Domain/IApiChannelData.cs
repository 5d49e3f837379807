/*
 * Pairs a channel view model with a channel value held as a string.
 */
using ModulesInterop;
using System;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Domain

{
    public interface IApiChannelData
    {
        IChannelViewModel Channel { get; set; }

        String ChannelValue { get; set; }
    }
}
