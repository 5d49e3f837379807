using System.Collections.Generic;
using System.Globalization;
using Velteza.Common.Base;

namespace Velteza.Common.DesignPatterns.Validation.GenericRules
{
    /// <summary>
    /// Base of the rules that check a text property with a fixed error message.
    /// </summary>
    public abstract class TextValidationRule : ValidationRule
    {
        private readonly bool stopIfError;

        /// <summary>
        /// A rule for <paramref name="propertyName"/> that reports <paramref name="errorMessage"/>.
        /// </summary>
        protected TextValidationRule(string propertyName, bool stopIfError, string errorMessage)
            : base(propertyName)
        {
            this.stopIfError = stopIfError;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// The message of a failure.
        /// </summary>
        protected string ErrorMessage { get; }

        /// <inheritdoc />
        protected override bool StopIfError => stopIfError;

        /// <inheritdoc />
        protected override Result Validate(IDictionary<string, object> properties)
        {
            object value;
            properties.TryGetValue(PropertyName, out value);
            return IsValid(value?.ToString()) ? Result.Ok() : Result.Fail(ErrorMessage);
        }

        /// <summary>
        /// True when <paramref name="text"/> passes the rule.
        /// </summary>
        protected abstract bool IsValid(string text);

        /// <summary>
        /// Reads a dotted IPv4 address of four numbers 0..255.
        /// </summary>
        internal static bool TryParseIpV4(string text, out uint address)
        {
            address = 0;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var parts = text.Trim().Split('.');
            if (parts.Length != 4)
                return false;

            foreach (var part in parts)
            {
                byte octet;
                if (part.Length == 0 || part.Length > 3 || !byte.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out octet))
                    return false;

                address = (address << 8) | octet;
            }

            return true;
        }
    }

    /// <summary>
    /// Fails for a property that is a valid IPv4 address but all zero.
    /// </summary>
    public class IpAddressNotZeroValidationRule : TextValidationRule
    {
        /// <summary>
        /// A rule for <paramref name="propertyName"/> that reports <paramref name="errorMessage"/>.
        /// </summary>
        public IpAddressNotZeroValidationRule(string propertyName, bool stopIfError, string errorMessage)
            : base(propertyName, stopIfError, errorMessage)
        {
        }

        /// <inheritdoc />
        protected override bool IsValid(string text)
        {
            uint address;
            return !TryParseIpV4(text, out address) || address != 0;
        }
    }

    /// <summary>
    /// Fails for a property that is not a dotted IPv4 address.
    /// </summary>
    public class IpAddressValidationRule : TextValidationRule
    {
        /// <summary>
        /// A rule for <paramref name="propertyName"/> that reports <paramref name="errorMessage"/>.
        /// </summary>
        public IpAddressValidationRule(string propertyName, bool stopIfError, string errorMessage)
            : base(propertyName, stopIfError, errorMessage)
        {
        }

        /// <inheritdoc />
        protected override bool IsValid(string text)
        {
            uint address;
            return TryParseIpV4(text, out address);
        }
    }

    /// <summary>
    /// Fails for a property that is not a subnet mask (an IPv4 address of leading one bits).
    /// </summary>
    public class SubnetMaskValidationRule : TextValidationRule
    {
        /// <summary>
        /// A rule for <paramref name="propertyName"/> that reports <paramref name="errorMessage"/>.
        /// </summary>
        public SubnetMaskValidationRule(string propertyName, bool stopIfError, string errorMessage)
            : base(propertyName, stopIfError, errorMessage)
        {
        }

        /// <inheritdoc />
        protected override bool IsValid(string text)
        {
            uint mask;
            if (!TryParseIpV4(text, out mask))
                return false;

            var inverted = ~mask;
            return (inverted & (inverted + 1)) == 0;
        }
    }

    /// <summary>
    /// Checks a pair of start and end addresses: both must be IPv4 addresses and the start may not lie above the end.
    /// The rule reports for both properties.
    /// </summary>
    public class IpRangeValidationRule : ValidationRule
    {
        private readonly string endPropertyName;
        private readonly string errorMessage;

        /// <summary>
        /// A rule for the range <paramref name="startPropertyName"/>..<paramref name="endPropertyName"/>.
        /// </summary>
        public IpRangeValidationRule(string startPropertyName, string endPropertyName, string errorMessage)
            : base(startPropertyName)
        {
            this.endPropertyName = endPropertyName;
            this.errorMessage = errorMessage;
        }

        /// <inheritdoc />
        protected override bool AppliesTo(string propertyName)
        {
            return base.AppliesTo(propertyName) || (endPropertyName != null && endPropertyName == propertyName);
        }

        /// <inheritdoc />
        protected override Result Validate(IDictionary<string, object> properties)
        {
            object start;
            object end;
            properties.TryGetValue(PropertyName, out start);
            properties.TryGetValue(endPropertyName, out end);

            uint startAddress;
            uint endAddress;
            if (!TextValidationRule.TryParseIpV4(start?.ToString(), out startAddress)
                || !TextValidationRule.TryParseIpV4(end?.ToString(), out endAddress)
                || startAddress > endAddress)
                return Result.Fail(errorMessage);

            return Result.Ok();
        }
    }
}
