namespace Dorroro.Domain
{
    /// <summary>
    /// PE E Wake up method. Enumeration defined in 2.4.5 Annotation J of PROFIBUS Trigger & Port Diagnostics on Port and Modul Level
    /// </summary>
    public enum PeEWakeUpMethod
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Magic Packet
        /// </summary>
        MagicPacket = 1,

        /// <summary>
        /// Vendor Specific
        /// </summary>
        VendorSpecific = 2
    }

}
