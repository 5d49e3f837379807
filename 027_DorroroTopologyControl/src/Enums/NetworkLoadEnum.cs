using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// Network Load: low, medium, or high
    /// </summary>
    [Serializable]
    public enum NetworkLoadEnum
    {
        /// <summary>
        /// Numbered from 0 in rising load order, so comparisons like Medium &lt; High hold.
        /// </summary>
        Low = 0,
        Medium = 1,
        High = 2
    }
}
