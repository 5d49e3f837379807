using System;

namespace Dorroro.Domain.Enums
{
    /// <summary>
    /// Flags enum: criteria combine by bitwise OR, for example Name | IpAddress gives 5. New
    /// members need the next unused power of two.
    /// </summary>
    [Serializable]
    [Flags]
    public enum ComparisonCriteriaEnum
    {
        /// <summary>
        /// None is zero, so a HasFlag(None) check is always true and cannot detect that no criteria
        /// are set.
        /// </summary>
        None = 0,
        Name = 1,
        FwVersion = 2,
        IpAddress = 4,
        Modules = 8,
        OrderNumber = 16,
        Connections = 32,
        Range = 64,
        /// <summary>
        /// The names that the topology comparison gives Connections and Range.
        /// </summary>
        Ports = Connections,
        IpRange = Range,
    }
}
