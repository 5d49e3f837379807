using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// Numeric values are explicit, so persisted states stay stable when members are added.
    /// </summary>
    [Serializable]
    public enum DeviceConfigState
    {
        /// <summary>
        /// W411/W421
        /// </summary>
        Configured = 0,
        /// <summary>
        /// Scanner Device
        /// </summary>
        Real = 1,
        /// <summary>
        /// STEP7 Device
        /// </summary>
        Projected = 2,
        /// <summary>
        /// STEP7 Device (not in the network)
        /// </summary>
        ProjectedOnly = 3,
        /// <summary>
        /// Scanner Device (not in the configuration)
        /// </summary>
        RealOnly = 4
    }
}
