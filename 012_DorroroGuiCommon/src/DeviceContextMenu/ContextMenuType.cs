namespace Dorroro.Gui.Common.DeviceContextMenu
{
    /// <summary>
    /// Undefined comes first, so it is the zero value and default(ContextMenuType).
    /// </summary>
    public enum ContextMenuType
    {
        Undefined,
        Online,
        Offline,
        Comparison,
        Configuration,
        ProfiEnergy,

        // The snapshot module names its offline topology so.
        Snapshot = Offline
    }
}
