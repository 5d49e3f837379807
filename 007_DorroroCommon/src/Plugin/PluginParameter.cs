namespace Dorroro.Common.Plugin
{
    /// <summary>
    /// One setting a plug-in publishes under its module name and reads back by plug-in name.
    /// </summary>
    public class PluginParameter
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
