namespace Dorroro.Gui.Common.Regions
{
    /// <summary>
    /// Contains regions the Settings module will register its views in.
    /// </summary>
    public static class SettingsModuleRegions
    {
        /// <summary>
        /// Prism matches regions by these string values. Note that NavigationRegion holds
        /// "SettingsNavigatorRegion".
        /// </summary>
        public static readonly string NavigationRegion = "SettingsNavigatorRegion";

        public static readonly string SettingsWorkspaceRegion = "SettingsSectionRegion";
    }
}
