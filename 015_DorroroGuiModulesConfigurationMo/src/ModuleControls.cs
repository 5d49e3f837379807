namespace Dorroro.Gui.Modules.ConfigurationModule
{
    /// <summary>
    /// All regions used in the for the Configuration Module
    /// </summary>
    static class ModuleControls
    {
        /// <summary>
        /// Name of the region where the <c>ConfigurationWorkspace</c> should be loaded into.
        /// </summary>
        public const string ConfigurationWorkspace = "ConfigurationWorkspace";

        /// <summary>
        /// Name of the region where the <c>ConfigurationToolbar</c> should be loaded into.
        /// </summary>
        public const string ConfigurationToolbar = "ConfigurationToolbar";

        /// <summary>
        /// Name of the region where the <c>ConfigurationTopologyControl</c> should be loaded into.
        /// </summary>
        public const string ConfigurationTopologyControl = "ConfigurationTopologyControl";
    }
}
