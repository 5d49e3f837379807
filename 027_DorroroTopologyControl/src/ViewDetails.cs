namespace Dorroro.TopologyControl
{
    using System;

    [Serializable, Flags]
    public enum ViewDetails
    {
        /// <summary>
        /// None is zero, so HasFlag(None) is true for every value.
        /// </summary>
        None = 0,
        Unknown = 0x01,
        Differences1 = 0x02,
        Differences2 = 0x03,
        Snapshot1 = 0x04,
        Snapshot2 = 0x05,

        // Names the comparison module reads the shown snapshot by: the first (model) or the
        // second (comparison) one.
        FirstTopology = Snapshot1,
        Model = Snapshot1,
        Comparison = Snapshot2,
    }
}
