using Velteza.Common.Base;
using Velteza.Common.DesignPatterns.Validation;
using System.Collections.Generic;

namespace Dorroro.Gui.Common.ValidationRules
{
    /// <summary>
    /// Mirror of IPCrossValidation: an all-zero mask is only allowed together with an all-zero
    /// address.
    /// </summary>
    internal class SubnetMaskCrossValidation : ValidationRule
    {
        protected string errorMessage;

        protected string ipPropertyName;

        private const string zeroIpAddress = "0.0.0.0";

        public SubnetMaskCrossValidation(string propertyName, string ipPropertyName, string errorMessage) : base(propertyName)
        {
            this.errorMessage = errorMessage;
            this.ipPropertyName = ipPropertyName;
        }

        protected override bool StopIfError
        {
            get { return true; }
        }

        protected override Result Validate(IDictionary<string, object> properties)
        {
            // Both keys must exist in the dictionary. Only string values can equal the zero
            // address, and null on either side passes.
            object subnet = properties[PropertyName];
            object ip = properties[ipPropertyName];

            if (subnet != null && ip != null &&
                subnet.Equals(zeroIpAddress) && !ip.Equals(zeroIpAddress))
            {
                return Result.Fail(errorMessage);
            }

            return Result.Ok();
        }
    }
}
