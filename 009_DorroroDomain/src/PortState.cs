namespace Dorroro.Domain
{
    /// <summary>
    /// Types came from http://www.oid-info.com/get/1.3.111.2.802.1.1.4.1.4.2
    /// </summary>
    public enum PortState
    {
        /// <summary>
        /// Only the two states up and down are modeled.
        /// </summary>
        Down = 0,
        Up = 1
    }
}
