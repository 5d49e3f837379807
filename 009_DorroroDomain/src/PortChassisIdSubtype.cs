namespace Dorroro.Domain
{
    /// <summary>
    /// Types came from http://www.oid-info.com/get/1.3.111.2.802.1.1.13.1.3.3
    /// </summary>
    public enum PortChassisIdSubtype 
    {
        /// <summary>
        /// The numbers mirror the standard chassis ID subtype codes; only these three are modeled.
        /// </summary>
        Unknown = 0,
        MacAddress = 4,
        NameOfStation = 7
    }
}
