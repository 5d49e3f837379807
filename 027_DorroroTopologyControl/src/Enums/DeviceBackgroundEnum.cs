using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// Defines the possible device background colors and should be aligned with the matching WPF converter.
    /// Please consider the note on the "Default" value in the <see cref="BackgroundType"/> enumeration.
    /// </summary>
    [Serializable]
    public enum DeviceBackgroundEnum
    {
        /// <summary>
        /// Defines the light grey normal device mode.
        /// </summary>
        Gray = 0,
        /// <summary>
        /// Defines the background highlight color for the configuration mode. Currently not used.
        /// </summary>
        Orange = 1,
        /// <summary>
        /// Defines the background highlight color for AR domain mode.
        /// </summary>
        Green = 2,
        /// <summary>
        /// Defines the background highlight color for the D&amp;T mode.
		/// </summary>
        Blue = 3,
        /// <summary>
        /// Defines the red background highlight color, currently only used for on-drop.
		/// </summary>
        Red = 4
    }
}
