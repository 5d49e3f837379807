using System;

namespace Dorroro.TopologyControl.Comparison
{
    /// <summary>
    /// View details: Shows what is currently selected
    /// </summary>
    [Serializable]
    [Flags]
    public enum ViewDetails
    {
        /// <summary>
        /// Despite Flags, the values are sequential, so Differences2 (3) equals Unknown |
        /// Differences1 and cannot be told apart by bit tests.
        /// </summary>
        None = 0,
        Unknown = 1,
        Differences1 = 2,
        Differences2 = 3,
        Snapshot1 = 4,
        Snapshot2 = 5,
    }
}
