/*
 * Bit flags, one distinct bit per comparison criterion, so criteria can be combined with OR and
 * tested singly; None selects none.
 */
namespace Dorroro.TopologyControl.Enums
{
    using System;

    [Serializable, Flags]
    public enum ComparisonCriteriaEnum
    {
        None = 0,
        Name = 0x1,
        FwVersion = 0x2,
        IpAddress = 0x4,
        Modules = 0x8,
        OrderNumber = 0x10,
        Connections = 0x20,
        Range = 0x40
    }
}
