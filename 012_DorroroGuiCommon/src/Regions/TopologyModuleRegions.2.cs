namespace Dorroro.Gui.Common.Regions
{
    /// <summary>
    /// Contains regions the Topology module registers views in.
    /// </summary>
    public static class TopologyModuleRegions
    {
        /// <summary>
        /// Holds "NavigatorRegion", a different region from MainWindowRegions.TopToolbarRegion.
        /// </summary>
        public static readonly string TopToolbarRegion = "NavigatorRegion";
    }
}
