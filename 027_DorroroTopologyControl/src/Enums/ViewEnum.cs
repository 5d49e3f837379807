using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// View type: network load, configuration, network or comparison
    /// </summary>
    [Serializable]
    public enum ViewEnum
    {
        /// <summary>
        /// Explicit values keep serialized view selections stable if members are reordered.
        /// </summary>
        NetworkLoadView = 0,
        ConfigurationView = 1,
        NetworkView = 2,
        ComparisonView = 3,

        // Names the modules set the view by.
        MonitoringView = NetworkLoadView,
        Physical = NetworkView,
        Comparison = ComparisonView
    }
}
