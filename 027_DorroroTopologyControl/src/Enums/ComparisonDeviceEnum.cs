using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// Comparison Device: real or snapshot
    /// </summary>
    [Serializable]
    public enum ComparisonDeviceEnum
    {
        Real = 0,
        Snapshot = 1,
        Both = 2,
        /// <summary>
        /// Name compares by asset name rather than by device data.
        /// </summary>
        Name = 3, //Asset Name like MM_Loc_C01_A01_M01
        /// <summary>
        /// The first (model) topology of a comparison of two topologies: the advanced comparison
        /// creates its links as Real and reads them as Model.
        /// </summary>
        Model = Real,
        /// <summary>
        /// The names the comparison view reads the states by: in both topologies (shown in both
        /// views), only in the first (model) one, only in the second one.
        /// </summary>
        Removed = Both,
        Unchanged = Real,
        Added = Snapshot,
        /// <summary>
        /// The configuration view's name for a device found in both topologies.
        /// </summary>
        InModel = Both
    }
}
