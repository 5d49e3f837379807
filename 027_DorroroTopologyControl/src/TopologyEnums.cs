/*
 * Serializable enums for topology view types, detail levels and file list colour types, each
 * valued from zero in declaration order.
 */
using System;

namespace Dorroro.TopologyControl
{
    [Serializable]
    public enum TopologyViewType
    {
        RealTopologyOnline,
        RealTopologyOffline,
        Snapshot,
        Step7
    }

    [Serializable]
    public enum DetailsLevel
    {
        Low, Medium, High, Map
    }

    [Serializable]
    public enum FileListColorType
    {
        DeviceState,
        Snapshot1,
        Snapshot2
    }


}
