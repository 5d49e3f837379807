namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    /// <summary>
    /// the device list color type
    /// </summary>
    public enum DeviceListColorType
    {
        /// <summary>
        /// default value for compare of two snapshots
        /// </summary>
        DeviceState,

        /// <summary>
        /// value for snapshot1 highlitghting
        /// </summary>
        Snapshot1,

        /// <summary>
        /// value for snapshot2 highlitghting
        /// </summary>
        Snapshot2,
    }
}
