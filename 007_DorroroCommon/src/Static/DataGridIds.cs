namespace Dorroro.Common.Static
{
    /// <summary>
    /// Ids under which the data grids keep their column states; search and export name the grid by
    /// its id.
    /// </summary>
    public static class DataGridIds
    {
        /// <summary>
        /// The device list of the topology, configuration, snapshot, comparison and IO check views.
        /// </summary>
        public const string DeviceList = "DeviceList";
    }
}
