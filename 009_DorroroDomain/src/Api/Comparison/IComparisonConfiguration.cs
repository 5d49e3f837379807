/*
 * Declares the settings for a device comparison: which criteria flags apply, and an IP address
 * range.
 */
using Dorroro.Domain.Enums;
using System;
using System.Net;

namespace Dorroro.Domain.Api.Comparison
{
    public interface IComparisonConfiguration
    {
        ComparisonCriteriaEnum Criteria { get; set; }
        IPAddress DevicesFromIpAddress { get; set; }
        IPAddress DevicesToIpAddress { get; set; }
    }
}
