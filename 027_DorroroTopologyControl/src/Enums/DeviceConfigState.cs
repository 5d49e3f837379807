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
        RealOnly = 4,
        /// <summary>
        /// The names the configuration view reads the states by: a planned and a scanned device
        /// paired (Exist), a scanned device not paired yet (NotExist), a planned device not paired
        /// yet (Assigned), a scanned device of a type the plan lacks (NotAssigned), a planned
        /// device of a type the network lacks (Missing).
        /// </summary>
        Exist = Configured,
        NotExist = Real,
        Assigned = Projected,
        NotAssigned = RealOnly,
        Missing = ProjectedOnly
    }
}
