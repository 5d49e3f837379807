using Dorroro.Exceptions;
using Velteza.Common.Base;
using Velteza.Common.DesignPatterns.Validation;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Dorroro.Gui.Common.ValidationRules
{
    /// <summary>
    /// Cross-field rule for an address and mask pair: an all-zero address is only allowed together
    /// with an all-zero mask.
    /// </summary>
    class IPCrossValidation : ValidationRule
    {
        protected string errorMessage;

        protected string smPropertyName;

        private const string zeroIpAddress = "0.0.0.0";

        public IPCrossValidation(string propertyName, string smPropertyName, string errorMessage) : base(propertyName)
        {
            this.errorMessage = errorMessage;
            this.smPropertyName = smPropertyName;
        }

        protected override bool StopIfError
        {
            get { return true; }
        }

        protected override Result Validate(IDictionary<string, object> properties)
        {
            // Both property names must be keys in the dictionary, or the indexer throws.
            object ip = properties[PropertyName];
            object subnet = properties[smPropertyName];

            // Only string values can equal the zero address. Null on either side passes.
            if (subnet != null && ip != null &&
                ip.Equals(zeroIpAddress) && !subnet.Equals(zeroIpAddress))
            {
                return Result.Fail(errorMessage);
            }

            return Result.Ok();
        }
    }
}
