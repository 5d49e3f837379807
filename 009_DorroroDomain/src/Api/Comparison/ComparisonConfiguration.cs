/*
 * Holds the settings for comparing devices: a set of criteria flags and an IPv4 address range
 * given by a from and a to address. The constructor fills in defaults, so a new instance is usable
 * as is. Callers can then replace any property, because all three have public setters.
 */
namespace Dorroro.Domain.Api.Comparison
{
    using System.Net;

    using Dorroro.Domain.Enums;

    public class ComparisonConfiguration : IComparisonConfiguration
    {
        /// <summary>
        /// Default From <see cref="IComparisonConfiguration.DevicesFromIpAddress"/>
        /// </summary>
        private const string DefaultFromAddress = "192.168.0.0";

        /// <summary>
        /// Default To <see cref="IComparisonConfiguration.DevicesToIpAddress"/>
        /// </summary>
        private const string DefaultToAddress = "192.168.0.255";

        public ComparisonConfiguration()
        {
            // Criteria is a flags value built with bitwise OR, so six criteria start enabled.
            // Clearing one bit turns off that criterion alone, for example Criteria &=
            // ~ComparisonCriteriaEnum.Modules.
            this.Criteria = ComparisonCriteriaEnum.Name
                            | ComparisonCriteriaEnum.FwVersion
                            | ComparisonCriteriaEnum.IpAddress
                            | ComparisonCriteriaEnum.Modules
                            | ComparisonCriteriaEnum.OrderNumber
                            | ComparisonCriteriaEnum.Connections;

            this.DevicesFromIpAddress = IPAddress.Parse(DefaultFromAddress);
            this.DevicesToIpAddress = IPAddress.Parse(DefaultToAddress);
        }

        #region IComparisionConfiguration Member

        public ComparisonCriteriaEnum Criteria { get; set; }

        public IPAddress DevicesFromIpAddress { get; set; }

        public IPAddress DevicesToIpAddress { get; set; }

        #endregion
    }
}
