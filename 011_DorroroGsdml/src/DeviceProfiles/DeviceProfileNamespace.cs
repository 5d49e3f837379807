namespace Dorroro.Gsdml.DeviceProfiles
{
    /// <summary>
    /// XML namespaces of a GSDML device profile file.
    /// </summary>
    public static class DeviceProfileNamespace
    {
        /// <summary>
        /// Namespace of every element of a GSDML file.
        /// </summary>
        public const string Uri = "http://www.profibus.com/GSDML/2003/11/DeviceProfile";

        /// <summary>
        /// Namespace of the xml:lang attribute.
        /// </summary>
        public const string XmlUri = "http://www.w3.org/XML/1998/namespace";
    }
}
