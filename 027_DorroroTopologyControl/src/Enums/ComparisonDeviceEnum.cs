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
        Model = Real
    }
}
