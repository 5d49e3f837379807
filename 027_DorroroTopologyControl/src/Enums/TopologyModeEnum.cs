using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// Contains the current mode / phase of the topology view
    /// </summary>
    [Serializable]
    public enum TopologyModeEnum
    {
        /// <summary>
        /// Represents the non config / compare topology state
        /// </summary>
        Topology = 0,
        /// <summary>
        /// Configuration phase, in which configured and projected devices are shown alongside real
        /// ones.
        /// </summary>
        Configuration = 1,

        /// <summary>
        /// Comparison phase. Activates the comparison mode in the topology.
        /// </summary>
        Comparison = 2,
        /// <summary>
        /// Snapshot phase. Activates the network view for snapshot devices
        /// </summary>
        Snapshot = 3
    }

    /// <summary>
    /// Selects which device set the view holds; the value is independent of the current
    /// TopologyModeEnum phase.
    /// </summary>
    [Serializable]
    public enum TopologyViewEnum
    {
        /// <summary>
        /// Contains real and projected devices
        /// </summary>
        TopologyConfigurationView = 0,
        /// <summary>
        /// Contains only real devices
        /// </summary>
        TopologyNetworkView = 1,
        /// <summary>
        /// Contains only configured real devices
        /// </summary>
        TopologyConfigurationOnlyView = 2,
        /// <summary>
        /// Contains only devices from the snapshot file
        /// </summary>
        TopologySnapshotOnlyView = 3
    }
}
