using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// These states exclude one another; unlike DifferenceTypeEnum this is not a flags enum.
    /// </summary>
    [Serializable]
    public enum DifferenceStateEnum
    {
        /// <summary>
        /// No difference to snapshot
        /// </summary>
        Identical = 0,
        /// <summary>
        /// One or more device detail differ
        /// </summary>
        DifferentDevice = 1,
        /// <summary>
        /// PortA/B: at least one port detail differs
        /// </summary>
        DifferentPorts = 2,
        /// <summary>
        /// Shows the differences
        /// </summary>
        ShowDifferences = 3,
        /// <summary>
        /// Range not selected
        /// </summary>
        NotInRange = 4
    }
}
