using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// Contains which information is displayed during the configuration phase
    /// </summary>
    [Serializable]
    public enum ConfigurationViewContentEnum
    {
        /// <summary>
        /// Only the configuration items are displayed: PortNames, Diagnostics etc.
        /// </summary>
        ConfigurationContent,
        /// <summary>
        /// The configuration + network contents are displayed
        /// </summary>
        NetworkContent
    }
}
